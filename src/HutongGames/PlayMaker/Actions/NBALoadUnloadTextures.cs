/*
 * Loads textures from Resources by name into mesh renderer materials when the state is entered
 * with Load checked, and unloads each renderer's current main texture when the state is exited
 * with Load unchecked; both callbacks then call Finish.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class NBALoadUnloadTextures : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Check to load, uncheck to unload textures.")]
		public FsmBool Load;

		public string myDirectoryPath;

		public string[] myTextureNames;

		public MeshRenderer[] myMeshRenderers;

		public override void OnExit()
		{
			if (!Load.Value)
			{
				for (int i = 0; i < myMeshRenderers.Length; i++)
				{
					UnityEngine.Resources.UnloadAsset(myMeshRenderers[i].material.mainTexture);
					myMeshRenderers[i].material.mainTexture = null;
				}
			}
			Finish();
		}

		public override void OnEnter()
		{
			// Names and renderers are paired by index, so every renderer needs a matching name
			// when loading.
			if (Load.Value && myTextureNames.Length != myMeshRenderers.Length)
			{
				Fsm.DoBreakError("TextureName array length not equal to MeshRender array length");
			}
			if (Load.Value)
			{
				for (int i = 0; i < myMeshRenderers.Length; i++)
				{
					// The path is a plain concatenation, so myDirectoryPath must end with its own
					// separator.
					myMeshRenderers[i].material.mainTexture = UnityEngine.Resources.Load<Texture>(myDirectoryPath + myTextureNames[i]);
				}
			}
			Finish();
		}
	}
}
