using UnityEngine;

namespace UnityGame.App.Game.Effect
{
    /// <summary>
    /// Fever start burst: plays its particle.
    /// </summary>
    public class FeverParticle : MonoBehaviour, IFever
    {
        [SerializeField] private ParticleSystem _Particle;

        public void Run()
        {
            _Particle.Play();
        }
    }
}
