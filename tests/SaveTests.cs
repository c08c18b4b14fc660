/*
 * Checks SaveManager against the test's persistent folder: defaults and a generated Guid when no
 * file exists, and a save written as AES-encrypted JSON in save.dat. A fresh instance built in a
 * second scene reads that file back. It also checks that GameData's score and coin backing fields
 * differ from the values its properties return.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Example;
using UniRx;
using UnityEngine;
using UnityGame.App.Manager;
using Xunit;

public class SaveTests : HostTest
{
    /// <summary>
    /// A different scene name builds a fresh instance that loads the file again.
    /// </summary>
    static SaveManager Load(string scene = "T")
    {
        SaveManager save = null;
        T.Scene(() => save = Build.Obj("Save").Add<SaveManager>(), scene);
        return save;
    }

    [Fact]
    public void MissingFile_KeepsDefaultsAndCompletesTheLoadWithAGuid()
    {
        var save = Load();
        Assert.True(save.Config.IsFirstBoot);
        Assert.Equal(1, save.Game.SkinNo);
        Assert.NotEmpty(save.Game.Guid);
        // Loading with no file does not write one.
        Assert.False(File.Exists(Path.Combine(Host.PersistentDataPath, "save.dat")));
    }

    [Fact]
    public void Save_WritesAesEncryptedJsonThatTheNextLoadReadsBack()
    {
        var save = Load();
        var guid = save.Game.Guid;
        save.Coin = 123;
        save.Score = 45;
        save.Config.IsSe = false;
        save.Game.Acievements.Add(new SaveManager.AchievementData { ID = 3, Count = 7 });
        save.Save();

        var cipher = File.ReadAllBytes(Path.Combine(Host.PersistentDataPath, "save.dat"));
        // Decrypts with the key and IV the save uses and looks for the coin field in the JSON.
        using (var aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes("AES_KEY_HERE_16C");
            aes.IV = Encoding.UTF8.GetBytes("AES_IV_HERE_16CH");
            var json = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            Assert.Contains("\"Coin\":123", json);
        }

        save = Load("T2");
        var coin = 0;
        // The assert below needs StreamCoin to give its current value on subscription.
        save.StreamCoin.Subscribe(x => coin = x);
        Assert.Equal(123, coin);
        Assert.Equal(45, save.Score);
        Assert.False(save.Config.IsSe);
        Assert.Equal(7, save.Game.Acievements[0].Count);
        Assert.Equal(guid, save.Game.Guid);
    }

    [Fact]
    public void Protector_KeepsScoreAndCoinMaskedInMemory()
    {
        var game = new SaveManager.GameData { Score = 45, Coin = 123 };
        Assert.NotEqual(45, T.Get<int>(game, "_Score"));
        Assert.NotEqual(123, T.Get<int>(game, "_Coin"));
        Assert.Equal(45, game.Score);
        Assert.Equal(123, game.Coin);
    }
}
