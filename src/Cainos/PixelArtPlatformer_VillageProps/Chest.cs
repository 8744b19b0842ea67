/*
 * Keeps a chest's open state and mirrors it into the Animator's "IsOpened" bool; Open and Close,
 * which also show as inspector buttons, both go through the IsOpened setter.
 */
using UnityEngine;
using Cainos.Common;

namespace Cainos.PixelArtPlatformer_VillageProps
{
	public class Chest : MonoBehaviour
	{
		[FoldoutGroup("Reference")]
		public Animator animator;

        private bool isOpened = false;

        [FoldoutGroup("Runtime")]
        [ShowInInspector, DisableInEditMode]
        public bool IsOpened
        {
            get { return isOpened; }
            set
            {
                isOpened = value;
                // Runs on every set, even when the value is unchanged, so animator must be
                // assigned before any call.
                animator.SetBool("IsOpened", isOpened);
            }
        }

        [FoldoutGroup("Runtime"), Button("Open"), HorizontalGroup("Runtime/Button")]
        public void Open()
        {
            IsOpened = true;
        }

        [FoldoutGroup("Runtime"), Button("Close"), HorizontalGroup("Runtime/Button")]
        public void Close()
        {
            IsOpened = false;
        }
	}
}
