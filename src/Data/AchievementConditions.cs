namespace UnityGame.Data
{
    /// <summary>
    /// What an achievement counts. The value indexes the recorder's count slots, and value + 1
    /// numbers the condition's text (Achievement_Conditions1...).
    /// </summary>
    public enum AchievementConditions
    {
        /// <summary>Perfect turns in a row in one run.</summary>
        PefectCombo,
        /// <summary>Letters posted during fever in one run.</summary>
        ScoreDuringFever,
        /// <summary>Coins in total.</summary>
        Coin,
        /// <summary>Perfect turns in total.</summary>
        PerfectTurn,
        /// <summary>Letters posted in total.</summary>
        ScoreTotal,
        /// <summary>Letters posted in one run without a perfect turn.</summary>
        ScoreNoPerfect,
        /// <summary>Letters posted in one run.</summary>
        Score1Play,
        /// <summary>Fevers in total.</summary>
        FeverTotal,
        /// <summary>A run ending with exactly the amount posted.</summary>
        ScoreJust,
    }
}
