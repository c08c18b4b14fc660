using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

namespace UnityGame.Core
{
    /// <summary>
    /// Keeps the app's save data in one file under Application.persistentDataPath, as JSON
    /// encrypted with AES (CBC, PKCS7) under the key and IV the subclass gives. The file is read
    /// in Awake, so the object must wake before anything that reads or saves the data.
    /// </summary>
    public abstract class SaveSystem : Singleton<SaveSystem>
    {
        /// <summary>
        /// Base of the object that is written to the file as a whole.
        /// </summary>
        [Serializable]
        public abstract class SaveDataBase
        {
        }

        /// <summary>
        /// Name of the save file inside the persistent data folder.
        /// </summary>
        private const string FileName = "save.dat";

        /// <summary>
        /// AES initialisation vector, 16 characters (UTF-8 bytes).
        /// </summary>
        protected abstract string AesIV { get; }

        /// <summary>
        /// AES key, 16, 24 or 32 characters (UTF-8 bytes).
        /// </summary>
        protected abstract string AesKey { get; }

        /// <summary>
        /// The data written by Save.
        /// </summary>
        protected abstract SaveDataBase _AppData { get; }

        /// <summary>
        /// Path of the save file.
        /// </summary>
        private string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        /// <summary>
        /// Replaces the data with the one read from the file.
        /// </summary>
        /// <param name="json">Decrypted JSON text of the file.</param>
        protected abstract void LoadJson(string json);

        /// <summary>
        /// Runs after loading, whether a file was read or the defaults were kept.
        /// </summary>
        protected virtual void CompletedLoad()
        {
        }

        /// <summary>
        /// Runs after each save.
        /// </summary>
        protected virtual void CompletedSave()
        {
        }

        /// <summary>
        /// Registers the instance and loads the file.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Load();
        }

        /// <summary>
        /// Writes the data to the file.
        /// </summary>
        public void Save()
        {
            var json = JsonMapper.ToJson(_AppData);
            var plain = Encoding.UTF8.GetBytes(json);

            using (var aes = CreateAes())
            using (var encryptor = aes.CreateEncryptor())
            {
                File.WriteAllBytes(FilePath, encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }

            CompletedSave();
        }

        /// <summary>
        /// Reads the file when there is one; without it the data keeps its defaults.
        /// </summary>
        private void Load()
        {
            if (File.Exists(FilePath))
            {
                var cipher = File.ReadAllBytes(FilePath);

                using (var aes = CreateAes())
                using (var decryptor = aes.CreateDecryptor())
                {
                    LoadJson(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length)));
                }
            }

            CompletedLoad();
        }

        /// <summary>
        /// AES set up with the subclass's key and IV.
        /// </summary>
        private Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            return aes;
        }
    }
}
