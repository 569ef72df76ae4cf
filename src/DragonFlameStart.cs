/*
 * Animator state hook that looks up the object tagged Enemy when its state is entered.
 */
using UnityEngine;

public class DragonFlameStart : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject dragonGO = GameObject.FindGameObjectWithTag("Enemy");
        if (dragonGO)
        {
            
        }
    }
}
