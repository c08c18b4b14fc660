/*
 * Each frame, sets the Provider's IsTapHold to whether the primary mouse button or touch was
 * pressed this frame or is held.
 */
namespace UnityGame.App.Game.Player
{
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine.EventSystems;

    public class Inputter : MonoBehaviour
    {
        private void Start()
        {
            var prov = GetComponent<Provider>();
            var driftKey = false;

            this.UpdateAsObservable().Subscribe(_ =>
            {
                // Recomputed every frame, so the flag drops to false on the first frame after
                // release.
                prov.IsTapHold = Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || driftKey;
            });
        }
    }
}
