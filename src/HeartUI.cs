using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class HeartUI : MonoBehaviour
{
    [SerializeField]
    private float flashDelay;
    private Animator animator;
    [SerializeField]
    private bool alive;

    public bool Alive
    {
        get => alive;
        set
        {
            if (value != alive && animator != null) animator.SetBool("Alive", value);
            alive = value;
        }
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
        StartCoroutine(Flash());
    }

    private IEnumerator Flash()
    {
        while (true)
        {
            yield return new WaitForSeconds(flashDelay);
            if (alive) animator.SetTrigger("Flash");
        }
    }
}
