using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Placement record for one mailbox: its number, data and level, and the section origin (Pos,
    /// Quat) it is placed from.
    /// </summary>
    public class PostInfo
    {
        public int No { get; set; }
        public PostData Post { get; set; }
        public LevelData Level { get; set; }
        public GameObject Object { get; set; }
        public Vector3 Pos { get; set; }
        public Quaternion Quat { get; set; } = Quaternion.identity;
        /// <summary>
        /// Mailboxes on a level-up road repeat the last number and count no score.
        /// </summary>
        public bool IsLevelup { get; set; }
    }
}
