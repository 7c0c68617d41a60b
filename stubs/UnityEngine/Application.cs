// Stand-in for the engine's Application and SystemLanguage: the language comes from LANG.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only eight languages, unlike Unity's enum, which has many more plus Unknown; any other LANG
    /// gives English.
    /// </summary>
    public enum SystemLanguage
    {
        English,
        German,
        French,
        Italian,
        Spanish,
        Russian,
        Belarusian,
        Ukrainian
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.StartsWith("de")) return SystemLanguage.German;
                if (lang.StartsWith("fr")) return SystemLanguage.French;
                if (lang.StartsWith("it")) return SystemLanguage.Italian;
                if (lang.StartsWith("es")) return SystemLanguage.Spanish;
                if (lang.StartsWith("ru")) return SystemLanguage.Russian;
                if (lang.StartsWith("be")) return SystemLanguage.Belarusian;
                if (lang.StartsWith("uk")) return SystemLanguage.Ukrainian;
                return SystemLanguage.English;
            }
        }
    }
}
