// Part of the plain Unity engine stand-in: Ray (origin and normalised direction), as Camera.ScreenPointToRay returns it.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 _Origin;
        private Vector3 _Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _Origin = origin;
            _Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return _Origin; }
        }

        public Vector3 direction
        {
            get { return _Direction; }
        }
    }
}
