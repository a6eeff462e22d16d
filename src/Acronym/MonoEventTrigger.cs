using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Acronym
{
	/// <summary>
	/// Used to easily create event triggers from the Inspector for common MonoBehaviour messages.
	/// Useful for quick prototyping.
	/// </summary>
	public class MonoEventTrigger : MonoBehaviour
	{
		/// <summary>
		/// MonoBehaviour messages supported by MonoEventTrigger.
		/// Messages are very similar to those in MonoBehaviour.
		/// Some differences:
		/// 1. OnCollision and OnTrigger messages can use the 2D physics systems.
		/// 2. The OnLevelWasLoaded message was replaced with it's equivalent: SceneManager.sceneLoaded.
		/// For more information on the other messages see the MonoBehaviour documentation.
		/// </summary>
		public enum EventTriggerType
		{
			#region Initialization

			Awake,
			Start,
			OnDestroy,
			OnEnable,
			OnDisable,

			#endregion Initialization

			#region Update

			Update,
			LateUpdate,
			FixedUpdate,

			// The following aren't called every UPDATE but we're treating them as such
			// because they are indeed still ran on a frame-to-frame basis.
			OnApplicationFocus,
			OnApplicationPause,

			// Should ONLY use the following methods to save, network disconnect, etc.
			// Anything else WILL NOT run reliably
			OnApplicationQuit,

			// Raised through SceneManager.sceneLoaded
			OnLevelWasLoaded,

			#endregion Update

			#region Rendering

			// The following are renderer and camera messages. They can be ran multiple times a frame.
			OnPreCull,
			OnBecameVisible,
			OnBecameInvisible,
			OnWillRenderObject,
			OnPreRender,
			OnRenderObject,
			OnPostRender,
			OnRenderImage,

			#endregion Rendering

			#region Collisions/Triggers

			// 3D collisions/triggers
			OnCollisionEnter,
			OnCollisionExit,
			OnCollisionStay,
			OnCollisionEnter2D,
			OnCollisionExit2D,
			OnCollisionStay2D,

			OnTriggerEnter,
			OnTriggerExit,
			OnTriggerStay,
			OnTriggerEnter2D,
			OnTriggerExit2D,
			OnTriggerStay2D
			#endregion Collisions/Triggers
		}

		[Serializable]
		public class Entry
		{
			[SerializeField()]
			private EventTriggerType eventID;

			[SerializeField()]
			private UnityEvent callback;

			public Entry()
			{
				// Built here so that entries made from code never carry a null callback.
				callback = new UnityEvent();
			}

			public EventTriggerType EventID { get { return eventID; } }
			public UnityEvent Callback { get { return callback; } }
		}

		/// <summary>
		/// Event triggers which correspond with their messages and the events to invoke when their respective message is called.
		/// </summary>
		[SerializeField()]
		private List<Entry> triggers = new List<Entry>();

		/// <summary>
		/// Read-only access to created triggers
		/// </summary>
		public Entry[] Triggers
		{
			// Returns a copy of the array, so changing it never alters the serialized list.
			get { return triggers.ToArray(); }
		}

		/// <summary>
		/// MonoBehaviour Init Methods
		/// </summary>
		private void Awake()
		{
			// 1. Only called once per GameObject
			// 2. Always called before the Start() method
			// 3. Commonly used for finding other components within a GameObject
			Entry trigger = FindTrigger(EventTriggerType.Awake);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void Start()
		{
			// 1. Only called once per GameObject
			// 2. Not guaranteed to be called after ALL other Awake() methods in every GameObject.
			Entry trigger = FindTrigger(EventTriggerType.Start);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnEnable()
		{
			Entry trigger = FindTrigger(EventTriggerType.OnEnable);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}

			// The subscription is tied to the enabled state, so disabled objects never receive
			// scene-loaded callbacks, and OnDisable removes it again.
			SceneManager.sceneLoaded += new UnityAction<Scene, LoadSceneMode>(SceneManager_sceneLoaded);
		}

		private void OnDisable()
		{
			Entry trigger = FindTrigger(EventTriggerType.OnDisable);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}

			// Removal works with a new delegate instance because delegates to the same method on
			// the same target compare equal.
			SceneManager.sceneLoaded -= new UnityAction<Scene, LoadSceneMode>(SceneManager_sceneLoaded);
		}

		private void OnDestroy()
		{
			Entry trigger = FindTrigger(EventTriggerType.OnDestroy);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		/// <summary>
		/// MonoBehaviour Update Methods
		/// </summary>
		private void Update()
		{
			// Called once per frame.
			// Referred to as "frame-based" movement/logic.
			// Used to keep in sync with the display's draw rate (1 Update per frame) which is subject to change.
			// In reality, working with Time.deltaTime is the more dependable option.
			Entry trigger = FindTrigger(EventTriggerType.Update);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void LateUpdate()
		{
			// Sequel to Update() in that it is called once per frame as well.
			// Used when a GameObject's movement/position should be determined last.
			// Example is a thrid-person camera.
			Entry trigger = FindTrigger(EventTriggerType.LateUpdate);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void FixedUpdate()
		{
			// Synchronization is the key to Unity's FixedUpdate method.
			// It operates with a deterministic and synchronous timestep that is refered to as "physics loop".
			// Referred to as "time-base" movement (not frame-based).
			// Large difference between it's call rate and Update's call rate can affect performance when a method in FixedUpdate is only changing one axis or a single value (i.e. gravity).
			// Useful for applying forces to a RigidBody, components which work closely with the RigidBody, etc.
			Entry trigger = FindTrigger(EventTriggerType.FixedUpdate);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		/// <summary>
		/// The focus flag is discarded, so the callback cannot tell gaining focus from losing it.
		/// </summary>
		private void OnApplicationFocus(bool focusStatus)
		{
			Entry trigger = FindTrigger(EventTriggerType.OnApplicationFocus);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		/// <summary>
		/// The pause flag is discarded, so the callback fires on both pause and resume.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			Entry trigger = FindTrigger(EventTriggerType.OnApplicationPause);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnApplicationQuit()
		{
			Entry trigger = FindTrigger(EventTriggerType.OnApplicationQuit);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
		{
			Entry trigger = FindTrigger(EventTriggerType.OnLevelWasLoaded);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		/// <summary>
		/// MonoBehaviour Rendering Methods
		/// </summary>
		private void OnPreCull()
		{
			// Not recommended for use. Available for completion sake only.
			Entry trigger = FindTrigger(EventTriggerType.OnPreCull);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnBecameVisible()
		{
			// This is triggered only when the provided renderer is visible by any camera.
			Entry trigger = FindTrigger(EventTriggerType.OnBecameVisible);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnBecameInvisible()
		{
			// This is triggered only when the provided renderer is not visible by any camera.
			Entry trigger = FindTrigger(EventTriggerType.OnBecameInvisible);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnWillRenderObject()
		{
			// Useful when evaluating shaders.
			Entry trigger = FindTrigger(EventTriggerType.OnWillRenderObject);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnPreRender()
		{
			// This is an event triggered by the camera itself. All GameObjects visible to the camera will take part in rendering events.
			// Not for general purpose use. Active components should use OnRenderImage() instead of this event.
			Entry trigger = FindTrigger(EventTriggerType.OnPreRender);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnRenderObject()
		{
			// This is an event triggered by the camera itself. All GameObjects visible to the camera will take part in rendering events.
			// Not for general purpose use. Active components should use OnRenderImage() instead of this event.
			Entry trigger = FindTrigger(EventTriggerType.OnRenderObject);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnPostRender()
		{
			// This is an event triggered by the camera itself. All GameObjects visible to the camera will take part in rendering events.
			// Not for general purpose use. Active components should use OnRenderImage() instead of this event.
			Entry trigger = FindTrigger(EventTriggerType.OnPostRender);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		/// <summary>
		/// Blits src to dest first, since an OnRenderImage that does not would leave the camera image blank.
		/// </summary>
		private void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			// Gets called once a camera has finished rendering and allows you the ability to perform a specific function on the fully rendered image.
			// Most commonly used to apply filters/effects to the camera (i.e. Glow, Fog of War, etc.). Could be used for advanced debugging tools which require the image.
			// For UI, it should be noted that the camera only generates the UI's visual representation and not an object/image in itself.
			// To associate the UI object to the camera used to view it, change the Canvas' Render Mode to Screen Space - Camera and provide the appropriate camera, or use SortingLayers/SortingOrder (combined with RenderModes) if the camera should be determined by something else.
			Graphics.Blit(src, dest);
			Entry trigger = FindTrigger(EventTriggerType.OnRenderImage);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		/// <summary>
		/// MonoBehaviour Collison/Trigger Methods
		/// </summary>
		private void OnCollisionEnter()
		{
			// We are using Physics 3D Collider collisions here.
			Entry trigger = FindTrigger(EventTriggerType.OnCollisionEnter);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnCollisionExit()
		{
			// We are using Physics 3D Collider collisions here.
			Entry trigger = FindTrigger(EventTriggerType.OnCollisionExit);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnCollisionStay()
		{
			// We are using Physics 3D Collider collisions here.
			Entry trigger = FindTrigger(EventTriggerType.OnCollisionStay);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnCollisionEnter2D()
		{
			// We are using Physics 2D Collider2D collisions here (rather than Physics 3D colliders).
			Entry trigger = FindTrigger(EventTriggerType.OnCollisionEnter2D);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnCollisionExit2D()
		{
			// We are using Physics 2D Collider2D collisions here (rather than Physics 3D colliders).
			Entry trigger = FindTrigger(EventTriggerType.OnCollisionExit2D);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnCollisionStay2D()
		{
			// We are using Physics 2D Collider2D collisions here (rather than Physics 3D colliders).
			Entry trigger = FindTrigger(EventTriggerType.OnCollisionStay2D);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnTriggerEnter()
		{
			// We are using Physics 3D Collider collisions here.
			Entry trigger = FindTrigger(EventTriggerType.OnTriggerEnter);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnTriggerExit()
		{
			// We are using Physics 3D Collider collisions here.
			Entry trigger = FindTrigger(EventTriggerType.OnTriggerExit);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnTriggerStay()
		{
			// We are using Physics 3D Collider collisions here.
			Entry trigger = FindTrigger(EventTriggerType.OnTriggerStay);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnTriggerEnter2D()
		{
			// We are using Physics 2D Collider2D collisions here (rather than Physics 3D colliders).
			Entry trigger = FindTrigger(EventTriggerType.OnTriggerEnter2D);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnTriggerExit2D()
		{
			// We are using Physics 2D Collider2D collisions here (rather than Physics 3D colliders).
			Entry trigger = FindTrigger(EventTriggerType.OnTriggerExit2D);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		private void OnTriggerStay2D()
		{
			// We are using Physics 2D Collider2D collisions here (rather than Physics 3D colliders).
			Entry trigger = FindTrigger(EventTriggerType.OnTriggerStay2D);
			if (trigger != null)
			{
				trigger.Callback.Invoke();
			}
		}

		/// <summary>
		/// Finds a Entry trigger associated with the message
		/// </summary>
		private Entry FindTrigger(EventTriggerType triggerType)
		{
			return triggers.Find(entry => entry.EventID == triggerType);
		}
	}
}
