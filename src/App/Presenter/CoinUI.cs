/*
 * Creates the flying coin effect. Create spawns num copies of the CoinUI prefab under the
 * "UI/Coin" object at a position and plays one sound. In its Start, each copy waits a random delay
 * and then moves to the "Hud/Coin" object over 0.8 seconds, destroying itself on arrival.
 * Meanwhile its first child swings sideways and back, which spreads the coins apart.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityGame.App.Manager;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// コインUI.
    /// </summary>
    public class CoinUI : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            // 隅のコイン.
            var coin = GameObject.FindWithTag("Hud/Coin");

            var image = GetComponentInChildren<Image>();

            // 方向.
            var dir = ((Vector2)(coin.transform.position - gameObject.transform.position)).normalized;

            // ばらつき.
            int p = UnityEngine.Random.Range(80, 140);
            // Each coin gets a delay from 0 to 0.4 seconds and a swing time from 0.15 to 0.35
            // seconds. The swing distance p is an integer from 80 to 139, since the integer
            // Random.Range excludes its maximum.
            float delay = UnityEngine.Random.Range(0, 0.4f);
            float time = UnityEngine.Random.Range(0.15f, 0.35f);

            // Turns the direction to the HUD coin by 90 degrees either way at random, so the
            // sideways swing is perpendicular to the flight path.
            dir = (Vector2)(Quaternion.Euler(0, 0, 90 *(UnityEngine.Random.value >= 0.5f ? 1 : -1)) * dir);

            // Hidden during the random delay so coins do not sit visibly at the spawn point;
            // setOnStart shows them.
            image.enabled = false;

            LeanTween.move(gameObject, coin.transform.position, 0.8f)
                .setDelay(delay)
                .setEaseOutSine()
                .setOnStart(() =>
                {
                    image.enabled = true;
                })
                .setOnComplete(() => 
                {
                    Destroy(gameObject);
                });

            // One ping-pong loop moves the child out by dir times p and back over twice the swing
            // time, while the parent flies toward the HUD.
            LeanTween.moveLocal(gameObject.transform.GetChild(0).gameObject, dir * p, time)
                .setDelay(delay)
                .setLoopPingPong(1);
        }

        /// <summary>
        /// 生成関数.
        /// </summary>
        /// <param name="pos">Position.</param>
        /// <param name="num">Number.</param>
        public static void Create(Vector2 pos, int num = 10)
        {
            var prefab = Resources.Load<GameObject>("UI/CoinUI");

            var parent = GameObject.FindWithTag("UI/Coin");
            for (int i = 0; i < num; i++)
            {
                var go = (GameObject)Instantiate(prefab, parent.transform);
                // Start runs later than this line, so each coin's tween begins from this position.
                // The Vector2 sets z to zero.
                go.transform.position = pos;
            }

            // SE.
            SoundManager.Instance?.PlaySe(SoundManager.Se.CoinMany);
        }
    }
}
