/*
 * Shared base for tween actions that run iTween on a GameObject and receive iTween's start and
 * complete callbacks through an iTweenFSMEvents component. A subclass calls OnEnteriTween with its
 * target before starting the tween, passes itweenID as the callback parameter, and calls
 * OnExitiTween when the state exits. A static counter gives each entry a fresh ID.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("iTween base action - don't use!")]
	public abstract class VDGUI_iTweenFsmAction : FsmStateAction
	{
		[ActionSection("Events")]
		public FsmEvent startEvent;								
		public FsmEvent finishEvent;			

        public FsmBool useMasterScreenName;

		[Tooltip("Setting this to true will allow the animation to continue independent of the current time which is helpful for animating menus after a game has been paused by setting Time.timeScale=0.")]
		public FsmBool realTime;	

        public FsmBool stopOnExit;

        public FsmBool loopDontFinish;
				
        // Internal:		
		internal iTweenFSMEvents itweenEvents;
		protected string itweenType = string.Empty;
		protected int itweenID = -1;
		
		public enum AxisRestriction
		{
			none,
			x,
			y,
			z,
			xy,
			xz,
			yz
		}
		
		public override void Reset()
		{
			startEvent = null;
			finishEvent = null;
			realTime = new FsmBool() { Value = false };
			stopOnExit = new FsmBool() { Value = true };
            loopDontFinish = new FsmBool() { Value = true };
			itweenType = string.Empty;

		}
		
		protected void OnEnteriTween(GameObject anOwner)
		{
			if (anOwner == null)
			{
				return;
			}
			
			// iTween sends its named callbacks to the tweened object, so the component has to sit
			// on that same object. It also keeps a reference back to this action.
			this.itweenEvents = anOwner.AddComponent<iTweenFSMEvents>();
			this.itweenEvents.vd_itweenFSMAction = this;
			// The shared counter is increased before it is read, so the first ID is 1. For
			// example, a counter at 4 gives ID 5 to both the action and the component.
			iTweenFSMEvents.itweenIDCount++;
			this.itweenID = iTweenFSMEvents.itweenIDCount;
			this.itweenEvents.itweenID = iTweenFSMEvents.itweenIDCount;
            this.itweenEvents.donotfinish = loopDontFinish.IsNone ? false : loopDontFinish.Value;
            this.itweenEvents.useMasetScreenName = this.useMasterScreenName.Value;
            

		}

        protected void IsLoop(bool aValue)
        {
            if (this.itweenEvents != null)
            {
                this.itweenEvents.islooping = aValue;
            }
        }

		protected void OnExitiTween(GameObject anOwner)
		{
			if (anOwner == null)
			{
				return;
			}

			if (itweenEvents)
			{
				GameObject.Destroy(this.itweenEvents);
			}
			
			// An unset stopOnExit counts as true. Only an explicit false lets the tween keep
			// running after the state exits.
			if (stopOnExit.IsNone)
			{
				iTween.Stop(anOwner, this.itweenType);	
			}
			else 
			{
				if (stopOnExit.Value)
				{
					iTween.Stop(anOwner, this.itweenType);
				}
			}
		}	
	}
}
