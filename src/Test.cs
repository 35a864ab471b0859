using UnityEngine;

public class Test : StateMachineBehaviour {
    /// <summary>
    /// The static fields are shared by every animator that uses this behaviour; pos is kept per animator.
    /// </summary>
    public Vector3 pos;
    public static GameObject go=null;
    public GameObject anim;
    public static bool end;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        anim = animator.gameObject;
        go = animator.transform.FindChild("joint1").gameObject;
        // Records the world position of the "joint1" child on entry.
        pos = go.transform.position;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // On exit, the root moves to that recorded point and turns toward the leash. Only yaw is
        // kept, so the model stays upright.
        anim.transform.position = pos;
        anim.transform.LookAt(anim.GetComponent<enemyStone>().leash.transform.position);
        anim.transform.eulerAngles = new Vector3 (0f, anim.transform.eulerAngles.y, 0f);
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

}
