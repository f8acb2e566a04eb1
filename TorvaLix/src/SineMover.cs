/*
 * Moves the object back and forth along _amount around the local position captured in Awake.
 * Update sets the position each frame from a sine of the time since the level loaded.
 */
using TorvaLix;



using UnityEngine;

using UnityEngine.UI;
public class SineMover : MonoBehaviour
{
    [SerializeField]
    private Vector3 _amount;
    [SerializeField]
    private float _period = 1;
    [SerializeField]
    private bool _bidirectional = true;

    private Vector3 _initialPosition;

    protected void ConstructSineMover()
    {
        _initialPosition = this.transform.localPosition;
    }

    protected virtual void Awake()
    {
        ConstructSineMover();
    }

    protected virtual void Update()
    {
        float sineValue = Mathf.Sin(Time.timeSinceLevelLoad * 2 * Mathf.PI / _period);
        if (!_bidirectional)
        {
            // Maps the sine from -1..1 to 0..1, so the object travels only between its start and
            // the start plus _amount.
            sineValue = .5f * sineValue + .5f;
        }
        Vector3 newPosition = sineValue * _amount + _initialPosition;
        this.transform.localPosition = newPosition;
    }
}
