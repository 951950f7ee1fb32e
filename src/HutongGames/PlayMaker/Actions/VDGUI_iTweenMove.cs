/*
 * Moves a GameObject to a position with iTween.MoveTo while the state is active. OnEnter picks the
 * target, either the inspector object or one taken from the previous state's active action. It
 * then adds the callback component through the base class, and DoiTween builds the iTween argument
 * hashtable. OnExit removes the component and stops the move unless stopOnExit is false.
 */
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	[Tooltip("Changes a GameObject's position over time to a supplied destination.")]
	public class VDGUI_iTweenMove : VDGUI_iTweenFsmAction
	{
		public GameObject gameObject;

        public FsmBool usePreviousStateGameObject;

		public FsmBool activateOnStart;	

        public FsmBool disableWhenFinishedIfSub;

		[Tooltip("iTween ID. If set you can use iTween Stop action to stop it by its id.")]
		public FsmString id;

		[Tooltip("Position the GameObject will animate to. If Transform Position is defined this is used as a local offset.")]
		public FsmVector3 vectorPosition;

		[Tooltip("The time in seconds the animation will take to complete.")]
		public FsmFloat time;

		[Tooltip("The time in seconds the animation will wait before beginning.")]
		public FsmFloat delay;

		[Tooltip("Can be used instead of time to allow animation based on speed. When you define speed the time variable is ignored.")]
		public FsmFloat speed;

		[Tooltip("The type of loop to apply once the animation has completed.")]
		public iTween.LoopType loopType;

		[Tooltip("Whether to animate in local or world space.")]
		public Space space = Space.Self;

        [Tooltip("The shape of the easing curve applied to the animation.")]
        public iTween.EaseType easeType = iTween.EaseType.linear;

		public override void Reset()
		{
			base.Reset();
            // A variable flag with no variable assigned leaves these None, so DoiTween falls back
            // to no name, a zero position, and time instead of speed.
            this.id = new FsmString { UseVariable = true };
            this.vectorPosition = new FsmVector3 { UseVariable = true };
			this.time = 1;
			this.delay = 0;
			this.loopType = iTween.LoopType.none;
            this.speed = new FsmFloat { UseVariable = true };
            this.space = Space.Self;

		}
		
		public override void OnEnter()
		{
            // The target is replaced with the object the previous state's active action points to,
            // so the inspector object is overwritten on each entry.
            if (this.usePreviousStateGameObject.Value)
            {
                var previousState = Fsm.PreviousActiveState;
                if (previousState.ActiveAction.GetType() == typeof(GUI_MasterScreen))
                {
                    // When the previous action is a master screen, the target is cleared and
                    // OnEnter returns before any component is added or tween started.
                    gameObject = null;
                    return;
                }
                else if (previousState.ActiveAction.GetType() == typeof(GUI_MapScreen))
                {
                    // This case falls through, but with a null target both OnEnteriTween and
                    // DoiTween return without doing anything.
                    gameObject = null;
                }
                else if (previousState.ActiveAction.GetType() == typeof(GUI_TransitionToMain))
                {
                    var transition = (GUI_TransitionToMain)previousState.ActiveAction;
                    gameObject = transition.myObject;
                }
                else
                {
                    Debug.LogError("If usePreviousStateGameObject is true then the previous state has to be a GUI_Materscreen, GUI_SubScreen or GUI_TransitionToMain");
                }
            }
		    
			OnEnteriTween(gameObject);

             if (this.itweenEvents != null)
            {
                this.itweenEvents.disableWhenFinished = this.disableWhenFinishedIfSub.Value;
            }

            if (this.loopType != iTween.LoopType.none)
            {
                this.IsLoop(true);
            }

			DoiTween();
		}
		
		public override void OnExit()
		{
			// This matches OnEnter: with no target, nothing was added or started, so there is
			// nothing to remove or stop.
			if (gameObject == null)
			{
				return;
			}
			OnExitiTween(gameObject);
		}
		
		void DoiTween()
		{
		    var go = gameObject;
			if (go == null)
			{
				return;
			}
			if (activateOnStart.Value)
			{
				go.SetActive(true);
			}
		    // A None position moves the object to the origin of the chosen space.
		    Vector3 position = vectorPosition.IsNone ? Vector3.zero : vectorPosition.Value;
				
			// build the hash
			Hashtable hash = new Hashtable();
				
			hash.Add("position",position);
			// Speed overrides time. With speed None the key is time, which defaults to 1 second;
			// with speed 5 the key is speed=5 and time is never read.
			hash.Add(speed.IsNone ? "time" : "speed", speed.IsNone ? (time.IsNone ? 1f : time.Value) : speed.Value);
			hash.Add("delay", delay.IsNone ? 0f : delay.Value);
            hash.Add("easetype", easeType);
			hash.Add("looptype", loopType);
			// iTween calls these methods by name on the tweened object and passes itweenID, so
			// each callback carries this entry's ID.
			hash.Add("oncomplete", "OnTweenComplete");
			hash.Add("oncompleteparams", this.itweenID);
			hash.Add("onstart", "OnTweenStart");
			hash.Add("onstartparams", this.itweenID);	
			hash.Add("ignoretimescale", realTime.IsNone ? false : realTime.Value);
			hash.Add("name", id.IsNone ? string.Empty : id.Value);
            // Space.Self makes the position local to the parent, and Space.World makes it a world
            // position.
            hash.Add("islocal", space == Space.Self);
				
			// This is set before the tween starts, so OnExitiTween stops only move tweens on this
			// object.
			this.itweenType = "move";
			iTween.MoveTo(go,hash);
		}
	}
}
