/*
 * Looks texts up in a two-level table, first by language and then by key. GetI18nString settles on
 * one language before it touches the table, so the final index is the only step that can fail. The
 * language is read anew on every call and nothing is cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Phase10
{
    /// <summary>
    /// Texts of the table screen in the player's language, English for any other.
    /// </summary>
    public static class I18nText
    {
        /// <summary>
        /// Six languages, each with the same eight keys. A key added to one table must be added to
        /// all of them, or lookups fail in the languages that lack it.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, Dictionary<string, string>> TEXTS = new Dictionary<SystemLanguage, Dictionary<string, string>>
        {
            { SystemLanguage.English, new Dictionary<string, string> {
                { "you_won_the_game", "You won the game!" }, { "game_winner", "The game was won by " },
                { "you_won_the_phase", "You won the phase!" }, { "phase_winner", "The phase was won by " },
                { "ok", "OK" }, { "exit_game", "Leave the game?" }, { "yes", "Yes" }, { "cancel", "Cancel" } } },
            { SystemLanguage.German, new Dictionary<string, string> {
                { "you_won_the_game", "Du hast das Spiel gewonnen!" }, { "game_winner", "Das Spiel gewann " },
                { "you_won_the_phase", "Du hast die Phase gewonnen!" }, { "phase_winner", "Die Phase gewann " },
                { "ok", "OK" }, { "exit_game", "Spiel verlassen?" }, { "yes", "Ja" }, { "cancel", "Abbrechen" } } },
            { SystemLanguage.French, new Dictionary<string, string> {
                { "you_won_the_game", "Vous avez gagné la partie !" }, { "game_winner", "La partie est gagnée par " },
                { "you_won_the_phase", "Vous avez gagné la phase !" }, { "phase_winner", "La phase est gagnée par " },
                { "ok", "OK" }, { "exit_game", "Quitter la partie ?" }, { "yes", "Oui" }, { "cancel", "Annuler" } } },
            { SystemLanguage.Italian, new Dictionary<string, string> {
                { "you_won_the_game", "Hai vinto la partita!" }, { "game_winner", "La partita è stata vinta da " },
                { "you_won_the_phase", "Hai vinto la fase!" }, { "phase_winner", "La fase è stata vinta da " },
                { "ok", "OK" }, { "exit_game", "Uscire dalla partita?" }, { "yes", "Sì" }, { "cancel", "Annulla" } } },
            { SystemLanguage.Spanish, new Dictionary<string, string> {
                { "you_won_the_game", "¡Has ganado la partida!" }, { "game_winner", "La partida la ganó " },
                { "you_won_the_phase", "¡Has ganado la fase!" }, { "phase_winner", "La fase la ganó " },
                { "ok", "OK" }, { "exit_game", "¿Salir de la partida?" }, { "yes", "Sí" }, { "cancel", "Cancelar" } } },
            { SystemLanguage.Russian, new Dictionary<string, string> {
                { "you_won_the_game", "Вы выиграли игру!" }, { "game_winner", "Игру выиграл " },
                { "you_won_the_phase", "Вы выиграли фазу!" }, { "phase_winner", "Фазу выиграл " },
                { "ok", "ОК" }, { "exit_game", "Выйти из игры?" }, { "yes", "Да" }, { "cancel", "Отмена" } } },
        };

        /// <summary>
        /// The property shares its type's name. Inside this class, SystemLanguage.English and the
        /// like still mean the enum members, as C# allows for a member named like its type.
        /// </summary>
        public static SystemLanguage SystemLanguage
        {
            get { return Application.systemLanguage; }
        }

        /// <summary>
        /// Belarusian and Ukrainian share the Russian texts, as in SetGoal.ToString.
        /// </summary>
        public static string GetI18nString(string key)
        {
            // Example: Ukrainian becomes Russian, so yes gives Да, while German with cancel gives
            // Abbrechen.
            SystemLanguage language = SystemLanguage;
            if (language == SystemLanguage.Belarusian || language == SystemLanguage.Ukrainian)
            {
                language = SystemLanguage.Russian;
            }
            // This check comes after the remap, so Belarusian and Ukrainian never reach the
            // English fallback.
            if (!TEXTS.ContainsKey(language))
            {
                language = SystemLanguage.English;
            }
            // A key missing from the chosen table throws KeyNotFoundException; there is no per-key
            // fallback to English.
            return TEXTS[language][key];
        }
    }
}
