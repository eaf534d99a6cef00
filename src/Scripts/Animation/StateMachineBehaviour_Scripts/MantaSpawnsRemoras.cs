using UnityEngine;

public class MantaSpawnsRemoras : StateMachineBehaviour {
    public GameObject remoraPrefab;
    private bool remoraHasBeenSpawned;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Reset on every entry so that each entry into the state can spawn again.
        remoraHasBeenSpawned = false;
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // normalizedTime % 1 is the progress within the current loop (2.5 gives 0.5). The flag
        // allows one remora per entry, not one per loop.
        if(stateInfo.normalizedTime % 1f >= 0.5f && !remoraHasBeenSpawned)
            SpawnRemora(animator);
    }

    private void SpawnRemora(Animator animator) {
        GameObject remora = Singleton<PoolManager>.Instance.Spawn(remoraPrefab, animator.transform.position);

        remora.GetComponent<EnemyBehaviour>()
          .Spawn(animator.transform.position, true);

        // The new remora joins the formation that holds this manta.
        animator.GetComponentInParent<Formation>()
            .AssignUnitToClosestSlot(remora.GetComponent<FormationUnit>(), false);

        remora.GetComponent<FlatfishBehaviour>()
              .RestrictYMovement(2f);

        remoraHasBeenSpawned = true;
    }
}
