/*
 * Moves a collected-diamond effect toward m_target using physics force. Once within m_distCheck,
 * it credits its chunk to the currency UI a single time and destroys itself. Update starts a new
 * MoveDiamond coroutine every frame, and each waits m_delay plus 0.05 seconds before applying one
 * push toward the target.
 */
using System.Collections;
using UnityEngine;

public class Diamond : MonoBehaviour
{
    private Rigidbody m_rb;
    public Vector3 m_target;
    [HideInInspector]
    public float m_delay;
    [HideInInspector]
    public float m_diamondSpeed;
    [HideInInspector]
    public float m_distCheck;
    [HideInInspector]
    public float m_diamondChunkAmount;

    private bool m_addedDiamonds;

    private void Awake()
    {
        m_rb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        StartCoroutine(MoveDiamond(m_delay));
    }

    public IEnumerator MoveDiamond(float delay)
    {
        yield return new WaitForSeconds(delay + 0.05f);

        var _dist = Vector3.Distance(transform.position, m_target);
        var _dir = (transform.position - m_target).normalized;

        m_rb.AddForce(_dir * -m_diamondSpeed );


        if (_dist < m_distCheck)
        {
            if (!m_addedDiamonds)
            {
                Global.instance.UpdateCurrencyUIChunk((int)m_diamondChunkAmount);
                // The flag stops several coroutines that reach the target from crediting the chunk
                // more than once.
                m_addedDiamonds = true;
            }
            Destroy(gameObject);
        }
    }
}
