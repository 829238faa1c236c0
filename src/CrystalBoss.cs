/*
 * Runs a boss fight as a phase machine driven by its EnemyController's hit points, acting through
 * two child CrystalBossSlave objects. In Phase1 a random slave fires shards at random intervals;
 * below three quarters health one slave at a time is summoned; at Phase3Health the slaves enter a
 * final form for Phase3Time seconds before falling back. Every frame the boss also bobs, and after
 * Die it waits endGameDelay seconds before asking LevelController for the next level.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EnemyController))]
public class CrystalBoss : MonoBehaviour {
	private enum Phase {
		Phase1,
		Phase2,
		Phase3,
		Die
	}
	// Private Variables
	// Serialized Variables
	[SerializeField]
	private int maxDelayShootTime = 5;

	[SerializeField]
	private int minDelayShootTime = 2;

	[SerializeField]
	private List<SpawnList> spawnList;

	[SerializeField]
	private float summonDelay = 1.2f;

	[SerializeField]
	private float endGameDelay = 4f;

	// Other Variables
	private CrystalBossSlave GreenSlave;

	private CrystalBossSlave PurpleSlave;

	/// <summary>
	/// Index of the slave summoned in Phase2, 0 for green and 1 for purple; -1 means none is
	/// pending, so a new one may be summoned.
	/// </summary>
	private int currentSlaveIndex = -1;

	private float phaseElapsedTime;

	/// <summary>
	/// Zero means no delay has been drawn yet; Phase1 draws one and clears it after each shot.
	/// </summary>
	private float delayShootTime;

	private int Phase2Health;

	private int Phase3Health;

	[SerializeField]
	private float Phase3Time = 15f;

	private EnemyController enemyController;

	private Phase phase;

	private SpriteAnimationController animationController;

	[SerializeField]
	private float bobTime = 2f;

	[SerializeField]
	private float bobDistance = 1.2f;

	private bool bobUp = true;

	private Vector3 bobBottom = Vector3.zero;

	private Vector3 bobTop = Vector3.zero;

	private float bobElapsed = 0;

	void Start() {
		enemyController = GetComponent<EnemyController>();
		enemyController.boss = this;
		animationController = GetComponent<SpriteAnimationController>();
		// Child 0 must carry the green slave and child 1 the purple one.
		GreenSlave = transform.GetChild(0).GetComponent<CrystalBossSlave>();
		PurpleSlave = transform.GetChild(1).GetComponent<CrystalBossSlave>();
		GreenSlave.spawnList = spawnList;
		PurpleSlave.spawnList = spawnList;
		bobBottom = transform.position - Vector3.up * bobDistance;
		bobTop =  transform.position;
		// Integer arithmetic: 30 hit points give 90 / 4 = 22 as the Phase2 threshold.
		Phase2Health = enemyController.hitPoints * 3 / 4;
		Phase3Health = 4;
	}

	void Bob() {
		bobElapsed += Time.deltaTime;
		if (bobElapsed >= bobTime) {
			bobElapsed -= bobTime;
			bobUp = !bobUp;
		}
		if (bobUp) {
			transform.position = Vector3.Lerp(bobBottom, bobTop, bobElapsed / bobTime);
		} else {
			transform.position = Vector3.Lerp(bobTop, bobBottom, bobElapsed / bobTime);
		}
	}

	void Update() {
		Bob();
		phaseElapsedTime += Time.deltaTime;
		switch (phase) {
		case Phase.Phase1:
			Phase1();
			break;
		case Phase.Phase2:
			Phase2();
			break;
		case Phase.Phase3:
			Phase3();
			break;
		case Phase.Die:
			DiePhase();
			break;
		}
	}

	/// <summary>
	/// Only Phase1 takes damage freely; in Phase2 a hit counts only from the layer of a slave that
	/// can currently be harmed, and Phase3 and Die take none.
	/// </summary>
	public bool canDamage(int layer) {
		if (phase == Phase.Phase1) {
			return true;
		} else if (phase == Phase.Phase2) {
			if (layer == GreenSlave.gameObject.layer && GreenSlave.CanHarm()) {
				return true;
			}
			if (layer == PurpleSlave.gameObject.layer && PurpleSlave.CanHarm()) {
				return true;
			}
		}
		return false;
	}

	private void DiePhase() {
		if (phaseElapsedTime < endGameDelay) { return; }
		LevelController.Instance.NextLevel();
		// Moves on once; the dead boss stays until its level is removed.
		enabled = false;
	}

	public void Die() {
		if (phase == Phase.Die) {
			return;
		}
		phase = Phase.Die;
		if (GreenSlave != null) {
			GreenSlave.Die();
		}
		if (PurpleSlave != null) {
			PurpleSlave.Die();
		}
		GreenSlave = PurpleSlave = null;
		animationController.SetAnimation("Die");
		GetComponent<PolygonCollider2D>().enabled = false;
		GetComponent<CapsuleCollider2D>().enabled = false;
		// Equal ends make Bob hold the boss in place while the death animation runs.
		bobBottom = bobTop;
		phaseElapsedTime = 0;
	}

	private void Phase1() {
		if (enemyController.hitPoints <= Phase2Health) {
			phase = Phase.Phase2;
			return;
		}
		if (delayShootTime == 0) {
			// The float overload gives a delay anywhere from min to max seconds, not just whole
			// numbers.
			delayShootTime = Random.Range((float) minDelayShootTime, maxDelayShootTime);
		}
		if (phaseElapsedTime >= delayShootTime) {
			phaseElapsedTime -= delayShootTime;
			delayShootTime = 0;
			if (Random.Range(0, 2) == 0) {
				GreenSlave.FireShards();
			} else {
				PurpleSlave.FireShards();
			}
		}
	}

	private void Phase2() {
		if (enemyController.hitPoints <= Phase3Health) {
			GreenSlave.EnterFinal();
			PurpleSlave.EnterFinal();
			phase = Phase.Phase3;
			return;
		}
		// The pending index is released once the summoned slave can be harmed, and a new summon is
		// tried at most every summonDelay seconds.
		if (currentSlaveIndex == 0) {
			if (GreenSlave.CanHarm()) {
				currentSlaveIndex = -1;
			}
		}
		if (currentSlaveIndex == 1) {
			if (PurpleSlave.CanHarm()) {
				currentSlaveIndex = -1;
			}
		}
		if (phaseElapsedTime < summonDelay) {
			return;
		}
		phaseElapsedTime = 0;

		if (currentSlaveIndex == -1) {
			currentSlaveIndex = Random.Range(0, 2);
			if (currentSlaveIndex == 0) {
				GreenSlave.Summon();
			} else {
				PurpleSlave.Summon();
			}
		}
	}

	private void Phase3() {
		if (phaseElapsedTime > Phase3Time) {
			phaseElapsedTime = 0;
			phase = Phase.Phase2;
			GreenSlave.TransformBack();
			PurpleSlave.TransformBack();
			// Each fall back halves the threshold with integer division, 4 to 2 to 1 to 0, so each
			// later return to Phase3 needs the boss further down.
			Phase3Health /= 2;
			return;
		}
		// The lower check runs first, so 1 hit point selects SetFinal3 rather than SetFinal2.
		if (enemyController.hitPoints < 2) {
			GreenSlave.SetFinal3();
			PurpleSlave.SetFinal3();
			return;
		}
		if (enemyController.hitPoints < 3) {
			GreenSlave.SetFinal2();
			PurpleSlave.SetFinal2();
			return;
		}
	}

	// DESTROY OBJECTS PASSED HERE 
	void OnCollisionEnter2D(Collision2D collision) {
		// An Enemy-tagged object touching the boss takes 10000 damage and the boss loses 1 hit
		// point through ForceBossDamage, for solid and trigger contacts alike.
		if (collision.gameObject.tag == "Enemy") {
			collision.gameObject.GetComponent<EnemyController>().TakeDamage(10000, Vector2.zero);
			enemyController.ForceBossDamage(1);
		}
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.gameObject.tag == "Enemy") {
			collision.gameObject.GetComponent<EnemyController>().TakeDamage(10000, Vector2.zero);
			enemyController.ForceBossDamage(1);
		}
	}
}
