namespace UnityGame.App.Manager
{
    /// <summary>
    /// Keeps a number from sitting in memory as it is: Mask mixes it with a key made for this
    /// instance, and masking again gives the number back.
    /// </summary>
    public class Protector
    {
        private readonly int _Key = new System.Random().Next(1, int.MaxValue);

        public int Mask(int value)
        {
            return value ^ _Key;
        }
    }
}
