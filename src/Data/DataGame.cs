using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// Asset holding the game rules.
    /// </summary>
    [CreateAssetMenu(menuName = "Skeleton/Game")]
    public class DataGame : DataBase
    {
        /// <summary>
        /// Perfect turns in a row that start a fever.
        /// </summary>
        public int FeverStartNum;

        /// <summary>
        /// Score a run needs before a continue is offered.
        /// </summary>
        public int ContinueScore;

        /// <summary>
        /// Continues offered per run.
        /// </summary>
        public int ContinueMaxNum;

        /// <summary>
        /// Seconds the continue offer waits.
        /// </summary>
        public float ContinueSec;
    }
}
