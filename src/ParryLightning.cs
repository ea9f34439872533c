/*
 * Spawns a short burst of GPU particles that fly from this object toward an enemy, then destroys
 * itself after particleLifetime. Start fills one buffer, binds it to both kernels and the
 * material, and runs the Awake kernel once. Each LateUpdate passes time and the enemy position to
 * CSMain. OnRenderObject draws from the same buffer. EnemyTransform must be set before Start,
 * which reads its position.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ParryLightning : MonoBehaviour
{
    public ComputeShader computeShader;
    
    public Material particleMaterial;
    public int particleCount = 5000;
    public float particleIntensity = 5;
    public float particleLifetime = 0.1f;
    public float particleVelocity = 100;
    
    private ComputeBuffer _buffer;
    private Transform _enemyTransform;
    private Vector3 _enemyPosition;
    private float _intensityScale = 1f;

    private int _kernelIdAwake;
    private int _kernelIdMain;
    private float _startTime;
    private float _pastTime;

    struct Particle
    {
        public Vector3 position;
        public Vector3 velocity;
        public float velocityPercentage;

        public Vector3 displacement;
        public Vector3 circlePos;
    }
    
    public Transform EnemyTransform
    {
        get => _enemyTransform;
        set => _enemyTransform = value;
    }
    
    private void Awake()
    {
        // Each instance gets its own copies, so setting buffers and parameters here leaves the
        // shared assets unchanged.
        computeShader = Instantiate(computeShader);
        particleMaterial = Instantiate(particleMaterial);
    }

    private void OnApplicationQuit()
    {
        _buffer.Release();
    }

    private void OnDestroy()
    {
        _buffer.Release();
        // The copies made in Awake belong to this spark alone.
        Destroy(computeShader);
        Destroy(particleMaterial);
    }

    private void OnRenderObject()
    {
        particleMaterial.SetPass(0);
        // One vertex per instance and particleCount instances, so each particle is one point.
        Graphics.DrawProceduralNow(MeshTopology.Points, 1, particleCount);
    }

    private void Start()
    {
        _startTime = Time.time;
        _pastTime = _startTime;
        _enemyPosition = _enemyTransform.position;
        
        particleMaterial.SetFloat("_Intensity", particleIntensity);
        particleMaterial.SetFloat("_Lifetime", particleLifetime);

        var particles = new Particle[particleCount];
        for (var i = 0; i < particleCount; i++)
        {
            particles[i].position = transform.position;
            particles[i].velocityPercentage = Random.value;
        }

        // The stride is 52 bytes: four Vector3 fields at 12 bytes each plus one 4-byte float. It
        // must change whenever Particle changes.
        _buffer = new ComputeBuffer(particleCount, 52);
        _buffer.SetData(particles);
        
        _kernelIdMain = computeShader.FindKernel("CSMain");
        _kernelIdAwake = computeShader.FindKernel("Awake");
        
        computeShader.SetFloat("deltaTime", Time.deltaTime);
        computeShader.SetBuffer(_kernelIdMain, "particleBuffer", _buffer);
        computeShader.SetBuffer(_kernelIdAwake, "particleBuffer", _buffer);
        computeShader.SetVector("shieldPosition", transform.position);
        computeShader.SetFloat("velocity", particleVelocity);
        particleMaterial.SetBuffer("particleBuffer", _buffer);
        
        // With 5000 particles, CeilToInt(19.53) gives 20 groups of 256, covering 5120 threads.
        computeShader.Dispatch(_kernelIdAwake, Mathf.CeilToInt(particleCount / 256f), 1, 1);
    }

    private void LateUpdate()
    {
        // Destroy only takes effect after this frame, so the rest of this method still runs once
        // more.
        if (_pastTime >= _startTime + particleLifetime) Destroy(gameObject);

        // Only allow to update the enemy transform if its transform still exist
        // The purpose of this is to let the lightning fly away towards a straight line after the enemy has destroyed
        if (_enemyTransform != null) _enemyPosition = _enemyTransform.position;
        
        computeShader.SetFloat("deltaTime", Time.deltaTime);
        computeShader.SetFloat("pastTime", _pastTime);

        var damping = 0f;
        // damping is reset every frame, so SmoothDamp carries no velocity over. For example, with
        // a lifetime of 0.1 at 0.06 elapsed, the ratio 0.6 eases the scale toward 0.2 with a
        // smooth time of 0.04.
        _intensityScale = (_pastTime - _startTime) / particleLifetime < 0.5f
            ? 1f
            : Mathf.SmoothDamp(_intensityScale, 0.2f, ref damping, _startTime + particleLifetime - _pastTime);
        particleMaterial.SetFloat("_Intensity", particleIntensity * _intensityScale);
        
        computeShader.SetVector("enemyPosition", _enemyPosition);
        computeShader.Dispatch(_kernelIdMain, Mathf.CeilToInt(particleCount / 256f), 1, 1);

        // Time advances after the dispatch, so the first CSMain pass sees pastTime equal to the
        // start time.
        _pastTime += Time.deltaTime;
    }
}
