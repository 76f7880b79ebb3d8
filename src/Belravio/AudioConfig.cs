/*
 * Lazily loads and caches a ScriptableObject asset named AudioConfig from Resources. It exposes
 * arrays of background music and sound effect clips, and a flag for creating an audio listener.
 */
using System;
using UnityEngine;

namespace Belravio
{
    public class AudioConfig : ScriptableObject
    {
        static AudioConfig _instance;

        public static AudioConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<AudioConfig>("AudioConfig");
                }
                return _instance;
            }
        }

        [Serializable]
        public class AudioListConfig
        {
            public AudioClip[] AudioList;
        }
        
        [SerializeField] public AudioListConfig BGM;
        [SerializeField] public AudioListConfig SE;

        [SerializeField] public bool CreateAudioListener = true;
    }
}
