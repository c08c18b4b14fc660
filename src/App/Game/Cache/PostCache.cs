/*
 * Plays the posting effect as soon as the object starts, with no check on the player. It shows the
 * paper aimed at the body, swaps in the posted sprite, starts every child IPost effect, pulses the
 * score label and releases three fever coins from the coin pool. Each coin is forced to finish
 * after the flight time. Nothing happens when no Stage is tagged in the scene.
 */
using System;
using UnityEngine;
using System.Linq;
using UniRx;
using UnityGame.Core;
using UnityGame.App.Game.Effect;

namespace UnityGame.App.Game.Cache
{
    public class PostCache : MonoBehaviour
    {
        private const float FlySec = 0.3f;

        [SerializeField] private GameObject _Paper;
        [SerializeField] private GameObject _PostBody;
        [SerializeField] private TextMesh _ScoreText;
        [SerializeField] private Sprite _SpritePostIn;

        void Start()
        {
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();
            if (stage == null)
            {
                return;
            }
            var pooler = GameObject.FindWithTag("Pooler/Coin").GetComponent<Pooler.CoinPooler>();
            var sr = _PostBody.GetComponent<SpriteRenderer>();
            CoinInfo coinInfo = new CoinInfo();

			// 投函エフェクト再生
            _Paper.SetActive(true);
            // Atan2 measures the paper-to-body angle from the x axis, so subtracting 90 degrees
            // turns the paper's up axis toward the body.
            var dir = (Vector2)(this.transform.position - _Paper.transform.position);
            dir.Normalize();
            _Paper.transform.rotation = Quaternion.Euler(0.0f, 0.0f, (Mathf.Rad2Deg * Mathf.Atan2(dir.y, dir.x)) - 90);
            sr.sprite = _SpritePostIn;
            gameObject.FindEx("Effect").SetActive(true);
            GetComponentsInChildren<IPost>(true).ToList().ForEach(y => y.StartEffect(false));

			// スコアを拡大
            LeanTween.scale(_ScoreText.transform.parent.gameObject, Vector3.one * 1.3f, 0.05f)
                .setLoopPingPong(1);
            _ScoreText.SetColorA(1.0f);

			// チケットを放出
			for (int i = 0; i < 3; i++)
			{
				// All three coins get the one CoinInfo object created above, with IsFever set to
				// true.
				var coin = pooler.Activate(
					x =>
					{
						x.transform.SetParent(null);
						x.transform.position = this.transform.position;
						coinInfo.IsFever = true;

						return coinInfo;
					});

				Observable
					.ReturnUnit()
					.Delay(TimeSpan.FromSeconds(FlySec))
					.Subscribe(_ =>
					{
						coin.ForceFinish();
					});
			}
        }
    }
}
