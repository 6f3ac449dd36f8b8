/*
 * Plays a flipbook of meshes on the parent's MeshFilter at m_meshPerSec. It also pins that
 * object's rotation to its starting value on every physics step.
 */
using UnityEngine;

public class MeshAnimator : MonoBehaviour
{
    MeshFilter m_mf;
    public Mesh[] m_meshes;
    public float m_meshPerSec;
    Quaternion m_rot;

    float _nextTime;
    int _currentIndex;
    float _changeSeconds;

    // Use this for initialization
    void Start()
    {
        m_mf = GetComponentInParent<MeshFilter>();
        m_rot = m_mf.transform.rotation;
        _changeSeconds = 1f / m_meshPerSec;
        _nextTime = Time.time + _changeSeconds;
    }

    void FixedUpdate()
    {
        m_mf.transform.rotation = m_rot;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time >= _nextTime)
        {
            // Advancing from the previous deadline keeps the average rate: at 10 meshes per
            // second, ticks fall every 0.1 s, with at most one change per frame.
            _nextTime += _changeSeconds;
            _currentIndex++;
            if (_currentIndex >= m_meshes.Length)
            {
                _currentIndex = 0;
            }
            m_mf.mesh = m_meshes[_currentIndex];
        }
    }
}
