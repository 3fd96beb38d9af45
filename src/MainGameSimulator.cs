/*
 * Runs automated crane rounds on a MainGameMachine inside a coroutine, aiming the arm at the
 * current prize with random error and counting how many prizes drop into the prize hole.
 * StartSimulate launches Simulate, which hooks the prize hole callback, then for each round places
 * the arm, sets the machine to CatchOpen and later CatchClose, and waits for the machine's own
 * code to move its step on before going further. The static isSimulating flag and Time.timeScale
 * are game-wide state, set at the start and restored at the end or in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;

public class MainGameSimulator : UnityClassExtentions.ExtendMonoBehaviour {

    public static bool isSimulating = false;

    /// <summary>
    /// Settings for one run; the error fields bound the random aim offsets, and onFinish receives
    /// the tally after the last round.
    /// </summary>
    public class SimulationData
    {
        public float xRandomError = 0;
        public float zRandomError = 0;
        public float yRandomError = 0;
        /// <summary>
        /// Number of rounds; zero or less runs none, and onFinish is still called with a getCount
        /// of 0.
        /// </summary>
        public int simulationCount = 1;
        /// <summary>
        /// When true the prize is put back before every round, and the reset on capture under
        /// simulate option 2 is skipped.
        /// </summary>
        public bool isReset = false;
        public Action<SimulationResult> onFinish;

        public void SetOnFinish(Action<SimulationResult> onFinish)
        {
            this.onFinish = onFinish;
        }
    }

    public class SimulationResult
    {
        public SimulationData data;
        public int getCount = 0;
    }

    public void StartSimulate(MainGameMachine machine,SimulationData data)
    {
        StartCoroutine(Simulate(machine, data));
    }

    IEnumerator Simulate(MainGameMachine machine,SimulationData data)
    {
        // Speeds the whole game up while simulating; it is put back to 1 when the loop ends or the
        // simulator goes away with its scene.
        Time.timeScale = 2.5f;
        isSimulating = true;
        SimulationResult result = new SimulationResult();
        result.data = data;
        result.getCount = 0;
        // Replaces the prize hole callback for the whole run; it is set to null after the loop, so
        // no earlier callback is put back.
        machine._prizeHole.SetOnPrizeGet((prize) =>
        {
            result.getCount++;
            Debug.Log(result.getCount);
            // With the "simulate" option at 2 and no per-round reset, a captured prize is put back
            // at once so the next round has a target.
            if (GlobalOptions.GetOption("simulate", 0) == 2 && !data.isReset)
            {
                machine._prizeManager.ResetPrizePosition();
            }
        });
        for (int i = data.simulationCount; i > 0; i--)
        {
            yield return true;
            // The frames before and after the reset give the scene one update each, so the
            // position read below comes after the reset has applied.
            if (data.isReset || !machine._prizeManager.IsActivePrize())
            {
                machine._prizeManager.ResetPrizePosition();
            }
            yield return true;

            // The arm offset is the prize position relative to the arm's start point; the random
            // offsets then add aiming error.
            machine._armManager._currentArmPosition = machine._prizeManager.GetPrizeObject().transform.position - machine._armManager._armStart.position;
            machine._armManager._currentArmPosition = machine._armManager._currentArmPosition + new Vector3(
                UnityEngine.Random.Range(data.xRandomError * -1, data.xRandomError * 2),
                UnityEngine.Random.Range(data.yRandomError * -1, data.yRandomError * 2),
                UnityEngine.Random.Range(data.zRandomError * -1, data.zRandomError * 2));
            // Height is zeroed so only x and z steer the arm; how deep it grabs is set by
            // downOffset below.
            machine._armManager._currentArmPosition.y = 0;
            if (GlobalOptions.GetOption("simulate", 0) == 1)
            {
                machine._armManager._currentArmPosition.z -= 0.5f;
            }
            machine._armManager.StartArmOpen();
            machine._step = MainGameMachine.Step.CatchOpen;
            // The machine's own update moves _step on once opening finishes; this loop only waits
            // for that.
            while (machine._step == MainGameMachine.Step.CatchOpen)
            {
                yield return true;
            }
            machine._armManager.StartArmDown();
            float downOffset = UnityEngine.Random.Range(data.yRandomError * -1, data.yRandomError * 2);
            var tPrize = machine._prizeManager.GetPrizeObject();
            while (machine._armManager.isArmUpDowning)
            {
                // The target is 0.25 below the prize anchor, and the loop breaks once the arm's
                // gravity point is more than downOffset below it: with the anchor at y 1.0 and
                // downOffset 0 it stops as the gravity point drops under 0.75. It also ends if the
                // arm stops moving on its own.
                Vector3 diff = tPrize.anchorPoint.transform.position + Vector3.down * 0.25f - machine._armManager._arm._arm._gravity.transform.position;
                if (diff.y > downOffset)
                {
                    break;
                }
                yield return new WaitForFixedUpdate();
            }
            // Halts the descent at the chosen depth, then one physics step passes before the claw
            // starts to close.
            machine._armManager.ArmDownCancel();
            yield return new WaitForFixedUpdate();
            machine._armManager.StartArmClose();
            machine._step = MainGameMachine.Step.CatchClose;
            // Waits until the machine has finished the grab and reached Result, so rounds never
            // overlap.
            while (machine._step != MainGameMachine.Step.Result)
            {
                yield return true;
            }
        }
        machine._prizeHole.SetOnPrizeGet(null);
        isSimulating = false;
        Time.timeScale = 1;
        if(data.onFinish != null)
        {
            data.onFinish(result);
        }
    }

    /// <summary>
    /// Restores game speed if the object is destroyed mid-run, since the coroutine then never
    /// reaches its own reset.
    /// </summary>
    void OnDestroy()
    {
        if (isSimulating)
        {
            isSimulating = false;
            Time.timeScale = 1;
        }
    }

}
