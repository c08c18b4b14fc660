namespace UnityGame.Data
{
    /// <summary>
    /// How a skin is unlocked.
    /// </summary>
    public enum SkinConditions
    {
        /// <summary>Owned from the start.</summary>
        None,
        /// <summary>Bought for its amount of coins, or by the random unlock.</summary>
        Coin,
        /// <summary>Given by the last day of the login bonus.</summary>
        Loginbonus,
        /// <summary>Unlocked after its amount of watched videos.</summary>
        RewardAds,
    }
}
