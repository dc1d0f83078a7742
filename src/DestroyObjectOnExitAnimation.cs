using UnityEngine;

/// <summary>
/// Behaviour to trigger DestroyObject() in UIElementBehaviour when the animation exit a certain state.
/// </summary>
public class DestroyObjectOnExitAnimation : StateMachineBehaviour
{
	/// <summary>
	/// Triigers when exiting an animation state on the StateMachine.
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="stateInfo">State info.</param>
	/// <param name="layerIndex">Layer index.</param>
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Only animators that also carry a UIElementBehaviour are destroyed; any other animator
		// using this state passes through silently.
		UIElementBehaviour uiElementBehaviour = animator.GetComponent<UIElementBehaviour>();

		if (uiElementBehaviour != null) {
			Debug.Log(animator.gameObject.name);
			uiElementBehaviour.DestroyObject();
		}
			
	}

}
