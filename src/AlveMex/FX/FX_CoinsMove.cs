/*
 * Spawns five or six particles at this object's position and moves them by hand toward a target's
 * position, writing the particle array back into the ParticleSystem every frame. OnEnable caches
 * the transform and ParticleSystem, then starts the "River" style toward Target. StartPlayAnim
 * builds the particles and starts one coroutine per particle. It then loops forever, pushing the
 * shared _particles array to the system. The per-particle coroutines change only their own index
 * of that array. In "Pyramid" style the particles scatter first, and the first particle to reach
 * the target destroys the whole object.
 */
using System.Collections;
using UnityEngine;
using AlveMex;

namespace AlveMex.FX
{
    /// <summary>
    /// "Монетки летят в кучку"
    /// Coins move to target point
    /// </summary>
    public class FX_CoinsMove : MonoBehaviour
    {
        /// <summary>
        /// Read in OnEnable; only its position at that moment is used.
        /// </summary>
        public GameObject Target;
        
        private ParticleSystem.Particle[] _particles;
        private ParticleSystem _system;
        private Transform _transform;
        /// <summary>
        /// A snapshot of the target position taken in PlayAnim, so later movement of the target is
        /// not followed.
        /// </summary>
        private Vector3 _target;

        private void OnEnable()
        {
            _transform = transform;
            _system = GetComponent<ParticleSystem>();

            // Enabling always plays the River style.
            PlayAnim(Target, MoveType.River);
        }

        /// <summary>
        /// Проигрывание анимации
        /// Play animation
        /// </summary>
        /// <param name="target">Target object</param>
        /// <param name="type">Animation type</param>
        public void PlayAnim(GameObject target, MoveType type)
        {
            _target = target.transform.position;

            StartCoroutine(StartPlayAnim(type));
        }

        /// <summary>
        /// Старт проигрывания анимации
        /// Start playing animation
        /// </summary>
        /// <param name="type">Animation type</param>
        private IEnumerator StartPlayAnim(MoveType type)
        {
            // The integer overload excludes the upper bound, so the burst has 5 or 6 particles.
            _particles = new ParticleSystem.Particle[Random.Range(5, 7)];

            for(int i = 0; i < _particles.Length; i++)
            {
                _particles[i] = new ParticleSystem.Particle()
                {
                    position = new Vector3(_transform.position.x, _transform.position.y, _transform.position.z),
                    startSize = 30
                };

                // Creates one particle per frame, so building a burst of six takes six frames.
                yield return null;
            }

            // Pushes the new particles into the system, then reads them back so the array matches
            // what the system holds before the movers edit it.
            _system.SetParticles(_particles, _particles.Length);
            _system.GetParticles(_particles);

            for(int i = 0; i < _particles.Length; i++)
            {
                switch(type)
                {
                case MoveType.Pyramid:
                    StartCoroutine(PieceMoveToStartPoint(i));
                    break;
                case MoveType.River:
                    StartCoroutine(RiverMoveToTarget(i));
                    break;
                }
            }

            // Runs until the object is destroyed or disabled. Every frame it copies the positions
            // that the per-particle coroutines changed back into the system.
            while(true)
            {
                _system.SetParticles(_particles, _particles.Length);

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Проигрывание анимации движения к случайной точке
        /// Play animation of moving elements to random point
        /// </summary>
        /// <param name="index">Index of element</param>
        private IEnumerator PieceMoveToStartPoint(int index)
        {
            // Picks a scatter point up to 59 or 60 units to each side in x, and up to 29 or 30
            // units up or down in y. The integer bounds are exclusive, so the positive side stops
            // one short.
            Vector2 point = new Vector2(_particles[index].position.x + Random.Range(-60,60), _particles[index].position.y + Random.Range(-30,30));

            // Each frame moves 1/25 of the offset, so the point is reached after about 25 frames;
            // for example, an x offset of 50 gives a step of 2.
            float deltaX = (point.x - _particles[index].position.x)/25f;
            float deltaY = (point.y - _particles[index].position.y)/25f;

            // Converting to Vector2 ignores z. Assigning a Vector2 below also sets the particle's
            // z to 0.
            while (Vector2.Distance(point, _particles[index].position) > 0.1)
            {
                _particles[index].position = new Vector2(_particles[index].position.x + deltaX,
                                                         _particles[index].position.y + deltaY);

                yield return null;
            }

            // Adds six more frames with shrinking steps (delta/1 through delta/6), a drift of
            // about 2.45 times delta past the scatter point. A step of 2 drifts about 4.9 units.
            float timer = 1;
            while(timer < 7f)
            {
                _particles[index].position = new Vector2(_particles[index].position.x + deltaX/timer,
                                                         _particles[index].position.y + deltaY/timer);

                timer++;
                yield return null;
            }

            // Only after the scatter does the particle head for the target.
            StartCoroutine(PyramidMoveToTarget(index));
        }

        /// <summary>
        /// Проигрывание анимации движения к цели в стиле "Пирамида"
        /// Play animation of moving elements to target
        /// </summary>
        /// <param name="index">Index of element</param>
        private IEnumerator PyramidMoveToTarget(int index)
        {
            // Moves 1/75 of the starting distance each frame, so the trip takes about 75 frames.
            float deltaX = (_target.x - _particles[index].position.x)/75f;
            float deltaY = (_target.y - _particles[index].position.y)/75f;

            while (Vector2.Distance(_target, _particles[index].position) > 0.1)
            {
                _particles[index].position = new Vector2(_particles[index].position.x  + deltaX,
                                                         _particles[index].position.y  + deltaY);

                yield return null;
            }
            
            yield return new WaitForEndOfFrame();
            // Whichever particle arrives first destroys the object, which ends every other
            // coroutine on it.
            Destroy(gameObject);
        }

        /// <summary>
        /// Проигрывание анимации движения к цели в стиле "Река"
        /// Play animation of moving elements to target
        /// </summary>
        /// <param name="index">Index of element</param>
        private IEnumerator RiverMoveToTarget(int index)
        {
            // The step is computed before the staggered wait, from the particle's current
            // position.
            float deltaX = (_target.x - _particles[index].position.x)/75f;
            float deltaY = (_target.y - _particles[index].position.y)/75f;

            // Staggers departures by 0.1 s per index: particle 0 leaves at once, particle 5 after
            // 0.5 s.
            yield return new WaitForSeconds(index/10f);

            while (Vector2.Distance(_target, _particles[index].position) > 0.1)
            {
                _particles[index].position = new Vector2(_particles[index].position.x + deltaX,
                                                         _particles[index].position.y + deltaY);

                yield return null;
            }

            // River ends without destroying the object, so the push loop in StartPlayAnim keeps
            // running.
            yield return new WaitForEndOfFrame();
        }
    }
}
