using UnityEngine;

namespace UnityGame.App.Game.Effect
{
    /// <summary>
    /// Posting burst: plays its particle, or the fever one during fever.
    /// </summary>
    public class PostParticle : MonoBehaviour, IPost
    {
        [SerializeField] private ParticleSystem _Particle;
        [SerializeField] private ParticleSystem _ParticleFever;

        public void StartEffect(bool isFever)
        {
            (isFever ? _ParticleFever : _Particle).Play();
        }
    }
}
