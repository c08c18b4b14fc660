/*
 * Exposes static values that any code can read or set without an instance: the current speed, the
 * current phase, recorder counts and a list of level and phase pairs. The component itself
 * destroys its GameObject in Awake and draws nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityGame.Data;

namespace UnityGame.Develop
{
    /// <summary>
    /// 既存実装に追加した情報表示関連
    /// </summary>
    public class ShowInfo : MonoBehaviour
    {
        [HideInInspector] public static float Speed;
        [HideInInspector] public static PhaseData CurrentPhase;
        [HideInInspector] public static int[] RecorderCount;
        [HideInInspector] public static List<ShowData> ShowList = new List<ShowData>();

        public class ShowData
        {
            public LevelData Level { get; set; }
            public PhaseData Phase { get; set; }
        }
        
        private bool _IsShowDebugInfo;

        void Awake()
        {
            Destroy(this.gameObject);
        }

        void Start()
        {
            _IsShowDebugInfo = true;
        }

        void OnGUI()
        {
        }
    }
}
