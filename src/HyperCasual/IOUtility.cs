using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace HyperCasual
{
    public static class IOUtility
    {
        /// <summary>
        /// Objects kept in the engine's PlayerPrefs as encrypted JSON: AES with a key derived from
        /// the application identifier, a fresh IV in front of each value, the whole as base64.
        /// </summary>
        public static class PlayerPrefs
        {
            /// <summary>
            /// Null when the key is missing or its value cannot be read.
            /// </summary>
            public static T LoadEncryptedObject<T>(string key) where T : class
            {
                var text = UnityEngine.PlayerPrefs.GetString(key, string.Empty);
                if (string.IsNullOrEmpty(text)) return null;

                try
                {
                    var bytes = Convert.FromBase64String(text);
                    var iv = new byte[16];
                    Array.Copy(bytes, iv, iv.Length);
                    using (var aes = CreateAes())
                    using (var decryptor = aes.CreateDecryptor(aes.Key, iv))
                    {
                        var json = decryptor.TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length);
                        return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(json));
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }

            public static void SaveEncryptedObject<T>(string key, T obj)
            {
                var json = Encoding.UTF8.GetBytes(JsonUtility.ToJson(obj));
                using (var aes = CreateAes())
                using (var encryptor = aes.CreateEncryptor())
                {
                    var cipher = encryptor.TransformFinalBlock(json, 0, json.Length);
                    var bytes = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(bytes, 0);
                    cipher.CopyTo(bytes, aes.IV.Length);
                    UnityEngine.PlayerPrefs.SetString(key, Convert.ToBase64String(bytes));
                    UnityEngine.PlayerPrefs.Save();
                }
            }

            public static void DeleteEncryptedKey(string key)
            {
                UnityEngine.PlayerPrefs.DeleteKey(key);
                UnityEngine.PlayerPrefs.Save();
            }

            /// <summary>
            /// AES-256 keyed by the SHA-256 of Application.identifier, with a new random IV.
            /// </summary>
            private static Aes CreateAes()
            {
                var aes = Aes.Create();
                using (var sha = SHA256.Create())
                {
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Application.identifier));
                }
                return aes;
            }
        }
    }
}
