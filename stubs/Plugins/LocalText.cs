// Stand-in for the LocalText localisation package: a ScriptableObject of localised strings, loaded
// from src/Resources/TextSet.json, answering in the system language (English unless Japanese).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LocalText
{
    [Serializable]
    public class TextEntry
    {
        public string Key;
        public string English;
        public string Japanese;
    }

    public class TextSet : ScriptableObject
    {
        public List<TextEntry> Texts = new List<TextEntry>();

        SystemLanguage? language;

        public SystemLanguage CurrentSystemLanguage
        {
            get
            {
                if (language == null)
                {
                    language = Application.systemLanguage;
                }
                return language.Value;
            }
            set { language = value; }
        }

        /// <summary>
        /// An unknown key answers itself.
        /// </summary>
        public string Text(string key)
        {
            TextEntry entry = Texts.Find(e => e.Key == key);
            if (entry == null)
            {
                Debug.LogWarning("TextSet: no text for " + key);
                return key;
            }
            if (CurrentSystemLanguage == SystemLanguage.Japanese && !string.IsNullOrEmpty(entry.Japanese))
            {
                return entry.Japanese;
            }
            return entry.English;
        }

        public string Format(string key, params object[] args)
        {
            return string.Format(Text(key), args);
        }
    }
}
