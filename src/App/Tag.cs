/*
 * Holds central string constants for tags and keys, grouped into nested classes whose values share
 * a path-like prefix; for example, Game.Dead is "Game/Dead". Because each Prefix is const, the
 * concatenations are compile-time constants that can be used in attributes and switch cases.
 */
namespace UnityGame.App
{
    public class Tag
    {
        /// <summary>
        /// Matches Unity's built-in tag for the main camera, which Camera.main looks up.
        /// </summary>
        public const string Camera = "MainCamera";
        public const string Player = "Player";
        public const string DateTime = "DateTime";
        public const string Analytics = "Analytics";
        

        public class Game
        {
            /// <summary>
            /// Each nested class has its own Prefix, so the same short name in different groups
            /// yields distinct values: "Hud/Coin", "Pooler/Coin" and "UI/Coin".
            /// </summary>
            private const string Prefix = "Game/";
            public const string CurvePoint = Prefix + "CurvePoint";
            public const string Dead = Prefix + "Dead";
            public const string Road = Prefix + "Road";
            public const string Stage = Prefix + "Stage";
            public const string PerfectStart = Prefix + "PerfectStart";
            public const string PerfectEnd = Prefix + "PerfectEnd";
            public const string PerfectObserver = Prefix + "PerfectObserver";
            public const string HighScore = Prefix + "HighScore";
        }

        public class Hud
        {
            private const string Prefix = "Hud/";
            public const string Coin = Prefix + "Coin";
        }

        public class Pooler
        {
            private const string Prefix = "Pooler/";
            public const string Coin = Prefix + "Coin";
            public const string RoadStright = Prefix + "RoadStraight";
            public const string RoadCurveS = Prefix + "RoadCurveS";
            public const string RoadCurveL = Prefix + "RoadCurveL";
            public const string RoadCurvePoint = Prefix + "RoadCurvePoint";
            public const string RoadLevelup = Prefix + "RoadLevelup";
            public const string Post = Prefix + "Post";
            public const string BgObject = Prefix + "BgObject";
        }

        public class UI
        {
            private const string Prefix = "UI/";
            public const string Coin = Prefix + "Coin";
            public const string Hud = Prefix + "Hud";
        }
    }
}
