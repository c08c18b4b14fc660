using UniRx;
using UnityEngine;
using UnityGame.App.Manager;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Marker over the mailbox whose number equals the saved best score.
    /// </summary>
    public class HighScore : MonoBehaviour
    {
        /// <summary>
        /// The visible marker; this object itself stays active so it can be found by tag.
        /// </summary>
        [SerializeField] private GameObject _Marker;

        void Start()
        {
            // Each run lays its mailboxes anew, so the marker waits for the best one again.
            GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>()?
                .OnGameStatusStream()
                .Where(x => x == Define.GameStatus.Init)
                .Subscribe(_ => _Marker.SetActive(false));
        }

        /// <summary>
        /// Called for each mailbox placed with the number it shows; the one equal to the best
        /// gets the marker at position.
        /// </summary>
        public void Set(int no, Vector3 position)
        {
            if (no != SaveManager.Instance.Score)
            {
                return;
            }
            transform.position = position;
            _Marker.SetActive(true);
        }
    }
}
