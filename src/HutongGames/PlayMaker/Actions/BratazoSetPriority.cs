/*
 * PlayMaker actions in the "Bratazo" category that set the BratazoEngine allowed priority from FSM
 * states. BratazoSetPriority applies one value on entry and finishes at once.
 * BratazoSetPriorityDelayed counts delay down with Time.deltaTime in OnUpdate and then applies its
 * value. The bookend pair apply priority_in on entry, or after the delay, and priority_out when
 * the state exits.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	
	[ActionCategory("Bratazo")]
	public class BratazoSetPriority : FsmStateAction
	{

        /// <summary>
        /// Passed to setAllowedPriority unchanged.
        /// </summary>
        public int priority;

		public override void OnEnter()
		{
            UnityEngine.Debug.Log("Priority set: " + priority);

            SeldeVik.BratazoEngine.instance.setAllowedPriority(priority);
            
            Finish();
		}

	}

    [ActionCategory("Bratazo")]
    public class BratazoSetPriorityDelayed : FsmStateAction
    {

        public int priority;
        public float delay;

        private float timeLeft;

        private bool running = false;

        public override void OnEnter()
        {
            running = true;
            // timeLeft is reset on every entry, so re-entering the state restarts the countdown.
            timeLeft = delay;

            UnityEngine.Debug.Log("Waiting for " + delay + " seconds");
        }

        public override void OnUpdate()
        {
            timeLeft -= Time.deltaTime;

            // The test is strictly below zero, so the value is applied on the first frame the
            // delay is passed. For example, delay 0.5 at a steady 0.1 s per frame reaches zero
            // after five frames and is applied on the sixth.
            if (timeLeft < 0.0f)
            {
                UnityEngine.Debug.Log("Priority set: " + priority);

                SeldeVik.BratazoEngine.instance.setAllowedPriority(priority);

                Finish();
            }
        }

    }

    [ActionCategory("Bratazo")]
    public class BratazoBookendPriorityDelayed : FsmStateAction
    {

        public int priority_in;
        public int priority_out;
        public float delay;

        private float timeLeft;
        private bool running = false;

        public override void OnEnter()
        {
            running = true;
            timeLeft = delay;

            UnityEngine.Debug.Log("Waiting for " + delay + " seconds");

        }

        public override void OnUpdate()
        {
            // The running flag makes priority_in apply once per entry, even though OnUpdate keeps
            // being called until the state exits.
            if (running)
            {
                timeLeft -= Time.deltaTime;

                if (timeLeft < 0.0f)
                {
                    running = false;

                    UnityEngine.Debug.Log("Priority set: " + priority_in);

                    SeldeVik.BratazoEngine.instance.setAllowedPriority(priority_in);
                }
            }
        }

        /// <summary>
        /// Applies priority_out whenever the state exits. If the state is left before the delay
        /// runs out, priority_in is never applied and only priority_out is.
        /// </summary>
        public override void OnExit()
        {
            UnityEngine.Debug.Log("Priority set: " + priority_out);

            SeldeVik.BratazoEngine.instance.setAllowedPriority(priority_out);

            Finish();
        }

    }

    [ActionCategory("Bratazo")]
    public class BratazoBookendPriority : FsmStateAction
    {

        public int priority_in;
        public int priority_out;

        /// <summary>
        /// No Finish here, so the action stays active until the state exits and OnExit applies
        /// priority_out.
        /// </summary>
        public override void OnEnter()
        {
            UnityEngine.Debug.Log("Priority set: " + priority_in);

            SeldeVik.BratazoEngine.instance.setAllowedPriority(priority_in);
        }

        public override void OnExit()
        {
            UnityEngine.Debug.Log("Priority set: " + priority_out);

            SeldeVik.BratazoEngine.instance.setAllowedPriority(priority_out);

            Finish();
        }
    }

}
