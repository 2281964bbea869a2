/*
 * Slides the door between its Awake position and that plus openOffset; Open returns at once, while
 * CloseAndWait yields until the closing tween ends.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BusDoorController : MonoBehaviour
{
    [Header("Slide")]
    [SerializeField] private Vector3 openOffset = new Vector3(1.2f, 0f, 0f);
    [SerializeField] private float slideDuration = 0.6f;

    private Vector3 closedPosition;

    private void Awake()
    {
        closedPosition = transform.position;
    }

    public void Open()
    {
        transform.DOMove(closedPosition + openOffset, slideDuration);
    }

    public IEnumerator CloseAndWait()
    {
        yield return transform.DOMove(closedPosition, slideDuration).WaitForCompletion();
    }
}
