/*
 * Base component for Animator-driven UI elements: Init must run before Enter or Exit, since it
 * stores the UIManager and fetches the Animator they use.
 */
using UnityEngine;

public class UIElementBehaviour : MonoBehaviour
{
    protected UIManager gameController;

    Animator animator;
    private bool toDestroy;

    public void Init(UIManager gc)
    {
        gameController = gc;
        animator = GetComponent<Animator>();
    }

    public void Enter()
    {
        animator.SetInteger("AnimState", 1);
    }
    public void Exit()
    {
        animator.SetTrigger(AnimationHashID.TriggerGameExit);
    }

    public void DestroyObject()
    {
        // Removes the whole GameObject, not just this component.
        Destroy(this.gameObject);
    }
}
