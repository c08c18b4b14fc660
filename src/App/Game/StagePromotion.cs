/*
 * Runs a stage whose level is picked from a popup. Start opens PromotionUI with the configured
 * entries and holds back the base stage start until the popup closes with a chosen index. That
 * index then sets the background colour, the player's speed once play begins, and which roads
 * SetRoadQueue queues. Start also marks every catalogue skin as owned and hides the banner ad.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.Ad;
using UnityGame.App.Game.Player;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Data;

namespace UnityGame.App.Game
{
    public class StagePromotion : Stage
    {
        /// <summary>
        /// One selectable level entry; Name labels its button in PromotionUI.
        /// </summary>
        [System.Serializable]
        public class SetData
        {
            public string Name;
            public LevelData Level;
            public bool IsOverwriteSpeed;
            public bool IsOverwriteWidth;
        }

        [SerializeField] bool _IsDefault;
        [SerializeField] DataSkin _DataSkin;
        
        [SerializeField] private List<SetData> _SetData;
        
        int _SelectIndex;
        
        protected override void Start()
        {
            // タップすると選択したステージを開始する
            var param = new PopupParam();
            param.SetParam(_SetData)
                .SetClose(() =>
                {
                    // PromotionUI stores the clicked button's index in this same param before it
                    // closes.
                    _SelectIndex = param.GetParam<int>();
                    UnityEngine.Camera.main.backgroundColor = _SetData[_SelectIndex].Level.BgColor;
                    
                    base.Start();
                });
            
            Observable.Return(Unit.Default).DelayFrame(1)
                .Subscribe(_ =>
                    UIManager.Instance.Show(nameof(PromotionUI), param));
            
            // プレイヤーのレベルをプロモーションに追加する
            var prov = GameObject.FindWithTag("Player")?.GetComponent<Provider>();
            
            this.OnGameStatusStream()
                .Where(x=> x == Define.GameStatus.Game)
                .Subscribe(_ =>
                {
                    // Recomputed from the base data speed each time the status turns to Game, so
                    // the rate never compounds: speed 10 with SpeedRate 1.5 gives 15.
                    prov.Speed = prov.Data.Speed * _SetData[_SelectIndex].Level.SpeedRate;
                });
            
            // スキンをすべて追加する
            var save = SaveManager.Instance;
            // Only IDs missing from the save are added, so running this again never duplicates
            // entries.
            _DataSkin.Skins
                .Where(y => !save.Game.Skins.Any(x => x.ID == y.ID))
                .ToList()
                .ForEach(x => save.Game.Skins.Add(new SaveManager.SkinData{ID = x.ID, Status = SkinStatus.Done}));
            
            AdBanner.Hide();
        }

        /// <summary>
        /// 選択したレベルの道を順番に生成キューへ積む
        /// </summary>
        protected override void SetRoadQueue()
        {
            var set = _SetData[_SelectIndex];
            // Cycles through PhaseFront by the count of roads made: with three phases, the sixth
            // call (CreateCount 5) takes index 2. An empty list makes the modulo throw.
            var phase = set.Level.PhaseFront[_Creator.CreateCount % set.Level.PhaseFront.Count];

            _Creator.Queue.Add(new Stage.Queue { Phase = phase, Level = set.Level });
            _Creator.CreateCount++;

            // A Second phase is followed by a level-up road entry.
            if (phase.Phase == Define.Phase.Second)
                _Creator.Queue.Add(new Stage.Queue { CreateType = Stage.Queue.CreateTypeDef.LevelupRoad, Level = set.Level });
        }
    }
}
