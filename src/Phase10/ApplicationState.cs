/*
 * Holds the game being played and keeps it across sessions in PlayerPrefs. SaveState serializes
 * gameState into memory, encodes the bytes as Base64 and stores the text under the "state" key.
 * LoadState reverses those steps, and DeleteState removes the key. FakeState starts a four-player
 * game and overwrites the first two players' hands, phases and round points with fixed values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Phase10
{
    public class ApplicationState
    {
        public GameState gameState;

        public static ApplicationState Instance = new ApplicationState();

        public void StartNewGame(GameSettings settings)
        {
            gameState = Game.StartNewGame(settings);
        }

        public void SaveState()
        {
            // Without a game nothing is written, so any earlier saved state stays as it is.
            if (gameState == null)
            {
                return;
            }

            Debug.Log("Save state ");


            try
            {
                var memoryStream = new MemoryStream();
                gameState.Serialize(memoryStream);
                byte[] bytes = memoryStream.ToArray();
                // PlayerPrefs stores text, so the binary stream is carried as Base64.
                string str = Convert.ToBase64String(bytes);
                PlayerPrefs.SetString("state", str);
                // Save writes the preferences to disk now, instead of waiting for the application
                // to quit.
                PlayerPrefs.Save();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void LoadState()
        {
            try
            {
                string str = PlayerPrefs.GetString("state");
                if (str == null)
                {
                    return;
                }

                Debug.Log("Load state");
                
                var stream = new MemoryStream();
                byte[] bytes = Convert.FromBase64String(str);
                stream.Write(bytes, 0, bytes.Length);
                // The stream is rewound after writing so that Deserialize reads from the first
                // byte.
                stream.Position = 0;
                this.gameState = GameState.Deserialize(stream);
            }
            catch (Exception)
            {
                // Any failure to decode or deserialize deletes the stored state, so a damaged
                // entry is not read again on the next start. gameState keeps whatever it held
                // before the call.
                PlayerPrefs.DeleteKey("state");
                PlayerPrefs.Save();
            }   
        }

        public void DeleteState()
        {
            Debug.Log("Delete state");
            PlayerPrefs.DeleteKey("state");
            PlayerPrefs.Save();
        }

        public void FakeState()
        {
            StartNewGame(new GameSettings {Players = 4});
            PlayerState p = gameState.GetPlayerState(0);
            p.CurrentPhase =  new Phase(new RunGoal(4), null);
            p.currentPhaseNumber = 9;
            p.roundPoints = new List<int>(){1, 2, 3, 4, 50, 1, 2, 3, 4, 50, 1, 2, 3, 4, 50, 1, 2, 3, 4, 50, 1, 2, 3, 4, 50,1, 2, 3, 4, 50};
            // Running counter for the first Card constructor argument, so each card made here gets
            // its own number, starting at 1000.
            int i = 1000;
            p.FirstGroup = new List<Card>();
            p.SecondGroup = new List<Card>();
            p.HandCards = new List<Card>(){
                new Card(i++, 1, 1), 
                new Card(i++, 2, 1), 
                new Card(i++, 3, 1), 
                new Card(i++, 4, 1), 
                new Card(i++, 12, 1),
                new Card(i++, 4, 1), 
                new Card(i++, 6, 1), 
                new Card(i++, 9, 1), 
                new Card(i++, Card.JOCKER_VALUE, 5), 
                new Card(i++, Card.SKIP_VALUE, 5)
            };

            gameState.discardPile.Push(new Card(i++, 10, 1));
            gameState.discardPile.Push(new Card(i++, 11, 2));



            p = gameState.GetPlayerState(1);
            p.currentPhaseNumber = 9;
            p.CurrentPhase = new Phase(new RunGoal(4), null);
            p.roundPoints = new List<int>(){1, 2, 3, 4, 5};
            p.HandCards = new List<Card>(){
                new Card(i++, 2, 1),
                new Card(i++, 3, 1),
                new Card(i++, 1, 1),
                new Card(i++, Card.JOCKER_VALUE, 5), 
                new Card(i++, Card.SKIP_VALUE, 5)
            };
        }
    }
}
