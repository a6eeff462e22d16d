/*
 * Static extension helpers for Unity scene objects: clearing and relayering transform trees,
 * building hierarchy paths, remapping floats, moving a RectTransform pivot in place, reordering
 * siblings, predicate-filtered and inactive-aware component lookups, reflection-based method
 * calls, world-to-canvas conversion, reading a ScrollRect's private drag flag and formatting
 * colors as hex. The only shared state is a cached FieldInfo used by IsDragging. Most Component
 * overloads check for null and forward to the matching GameObject overload. The single-result
 * predicate lookups take the first element of the matching array search. On null input, lookups
 * return null for single results and an empty array for plural ones rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
	public static class HelperExtensions
	{
		#region Transform Helpers

		/// <summary>
		/// Does nothing on a null transform. Unity defers Object.Destroy until the end of the
		/// frame, so the children still exist, and still count toward childCount, for the rest of
		/// the current frame.
		/// </summary>
		public static void DestroyAllChildren(this Transform transform)
		{
			if (transform == null)
			{
				return;
			}

			// Only copy over child references since we can't edit a
			// collection already being enumerated
			var childRefList = new List<Transform>(transform.childCount);
			foreach (Transform child in transform)
			{
				childRefList.Add(child);
			}

			// Destroys each child's whole GameObject, which also removes that child's own
			// descendants.
			childRefList.ForEach(child =>
			{
				UnityEngine.Object.Destroy(child.gameObject);
			});
		}

		/// <summary>
		/// Depth-first: sets this object's layer, then recurses into each child, so the whole
		/// subtree ends on the same layer. A null transform is ignored.
		/// </summary>
		public static void SetLayerRecursively(this Transform transform, int layer)
		{
			if (transform == null)
			{
				return;
			}

			transform.gameObject.layer = layer;

			foreach (Transform child in transform)
			{
				child.SetLayerRecursively(layer);
			}
		}

		#endregion Transform Helpers

		#region GameObject Helpers

		/// <summary>
		/// Lets any component toggle its owning GameObject; a null component is ignored instead of
		/// throwing.
		/// </summary>
		public static void SetActive(this Component component, bool state)
		{
			if (component == null)
			{
				return;
			}

			component.gameObject.SetActive(state);
		}

		/// <summary>
		/// Walks from this transform up to the root, prepending each name plus a slash, so a child
		/// B under root A yields "A/B/" with a trailing slash. A null transform returns the text
		/// (null).
		/// </summary>
		public static string HierarchyName(this Transform transform)
		{
			if (transform == null)
			{
				return "(null)";
			}

			string result = string.Empty;
			do
			{
				result = result.Insert(0, transform.name + "/");
				transform = transform.parent;
			}
			while (transform != null);

			return result;
		}

		#endregion GameObject Helpers

		#region Vector/Math Helpers

		/// <summary>
		/// Linear remap with no clamping. Example: value 5 in 0..10 mapped to 100..200 gives 100 +
		/// 5 * (100 / 10) = 150, and values outside the source range land outside the target range.
		/// Equal originalMin and originalMax make this a float division by zero, which yields
		/// infinity or NaN rather than an exception.
		/// </summary>
		public static float ConvertRange(this float value, float originalMin, float originalMax, float newMin, float newMax)
		{
			return newMin + (value - originalMin) * ((newMax - newMin) / (originalMax - originalMin));
		}

		/// <summary>
		/// Changes the pivot while shifting localPosition by the pivot change times the rect size,
		/// so the rectangle keeps its place in an unrotated, unscaled parent. Example: size 100x50
		/// and pivot (0,0) to (0.5,0.5) give deltaPivot (-0.5,-0.5) and deltaPosition (-50,-25), so
		/// localPosition grows by (50,25), matching the pivot's move to the centre.
		/// </summary>
		public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
		{
			if (rectTransform == null)
			{
				return;
			}

			Vector2 size = rectTransform.rect.size;
			Vector2 deltaPivot = rectTransform.pivot - pivot;
			Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
			rectTransform.pivot = pivot;
			rectTransform.localPosition -= deltaPosition;
		}

		/// <summary>
		/// Snapshots the children, sorts them with the comparison, then writes each list position
		/// back as sibling index 0..n-1. List.Sort is not stable, so children that compare equal
		/// may change order. The foreach casts every child to RectTransform, so every child must be
		/// one.
		/// </summary>
		public static void SortChildren(this RectTransform rectTransform, Comparison<RectTransform> comparison)
		{
			if (rectTransform == null || comparison == null)
			{
				return;
			}

			var childList = new List<RectTransform>(rectTransform.childCount);
			foreach (RectTransform child in rectTransform)
			{
				childList.Add(child);
			}

			childList.Sort(comparison);
			for (int i = 0; i < childList.Count; ++i)
			{
				childList[i].SetSiblingIndex(i);
			}
		}

		#endregion Vector/Math Helpers

		#region GetComponent Helpers

		#region Adding Components

		// Created to make it simpler to put all the components on a grid prefab at Awake
		public static T GetOrAddComponent<T>(this Component component) where T : Component
		{
			// Forwards to the GameObject overload and returns null for a null component.
			if (component == null)
			{
				return null;
			}

			return component.gameObject.GetOrAddComponent<T>();
		}

		/// <summary>
		/// Returns the first existing T on the GameObject and adds one only when none is found, so
		/// repeated calls reuse the first result instead of adding more.
		/// </summary>
		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
		{
			if (gameObject == null)
			{
				return null;
			}

			T result = gameObject.GetComponent<T>();

			if (result == null)
			{
				result = gameObject.AddComponent<T>();
			}

			return result;
		}

		#endregion Adding Components

		#region GetComponent

		public static T GetComponent<T>(this Component component, Predicate<T> predicate) where T : Component
		{
			if (component == null || predicate == null)
			{
				return null;
			}

			return component.gameObject.GetComponent(predicate);
		}

		/// <summary>
		/// Returns the first component, in GetComponents order, that satisfies the predicate.
		/// Returns null when none does or when either argument is null.
		/// </summary>
		public static T GetComponent<T>(this GameObject gameObject, Predicate<T> predicate) where T : Component
		{
			if (gameObject == null || predicate == null)
			{
				return null;
			}

			T[] results = gameObject.GetComponents(predicate);
			if (results != null && results.Length > 0)
			{
				return results[0];
			}

			return null;
		}

		#endregion GetComponent

		#region GetComponentInChildren

		public static T GetComponentInChildren<T>(this Component component, Predicate<T> predicate) where T : Component
		{
			return GetComponentInChildren(component, predicate, false);
		}

		public static T GetComponentInChildren<T>(this GameObject gameObject, Predicate<T> predicate) where T : Component
		{
			return GetComponentInChildren(gameObject, predicate, false);
		}

		public static T GetComponentInChildren<T>(this Component component, Predicate<T> predicate, bool includeInactive) where T : Component
		{
			if (component == null || predicate == null)
			{
				return null;
			}

			return component.gameObject.GetComponentInChildren(predicate, includeInactive);
		}

		/// <summary>
		/// Applies the same first-match rule across this object and its descendants;
		/// includeInactive decides whether inactive descendants are searched.
		/// </summary>
		public static T GetComponentInChildren<T>(this GameObject gameObject, Predicate<T> predicate, bool includeInactive) where T : Component
		{
			if (gameObject == null || predicate == null)
			{
				return null;
			}

			T[] results = gameObject.GetComponentsInChildren(predicate, includeInactive);
			if (results != null && results.Length > 0)
			{
				return results[0];
			}

			return null;
		}

		#endregion GetComponentInChildren

		#region GetComponents

		public static T[] GetComponents<T>(this Component component, Predicate<T> predicate) where T : Component
		{
			if (component == null || predicate == null)
			{
				return new T[0];
			}

			return component.gameObject.GetComponents(predicate);
		}

		/// <summary>
		/// Collects every T on this GameObject into a list, then keeps only those the predicate
		/// accepts, in their original order.
		/// </summary>
		public static T[] GetComponents<T>(this GameObject gameObject, Predicate<T> predicate) where T : Component
		{
			if (gameObject == null || predicate == null)
			{
				return new T[0];
			}

			var results = new List<T>();
			gameObject.GetComponents(results);
			return results.FindAll(predicate).ToArray();
		}

		#endregion GetComponents

		#region GetComponentsInChildren

		public static T[] GetComponentsInChildren<T>(this Component component, Predicate<T> predicate) where T : Component
		{
			return GetComponentsInChildren(component, predicate, false);
		}

		public static T[] GetComponentsInChildren<T>(this GameObject gameObject, Predicate<T> predicate) where T : Component
		{
			return GetComponentsInChildren(gameObject, predicate, false);
		}

		public static T[] GetComponentsInChildren<T>(this Component component, Predicate<T> predicate, bool includeInactive) where T : Component
		{
			if (component == null || predicate == null)
			{
				return new T[0];
			}

			return component.gameObject.GetComponentsInChildren(predicate, includeInactive);
		}

		/// <summary>
		/// Collects every T in this object and its descendants, honouring includeInactive, then
		/// filters them with the predicate.
		/// </summary>
		public static T[] GetComponentsInChildren<T>(this GameObject gameObject, Predicate<T> predicate, bool includeInactive) where T : Component
		{
			if (gameObject == null || predicate == null)
			{
				return new T[0];
			}

			var results = new List<T>();
			gameObject.GetComponentsInChildren(includeInactive, results);
			return results.FindAll(predicate).ToArray();
		}

		#endregion GetComponentsInChildren

		#region GetComponentInChildren/InSiblings

		/// <summary>
		/// A GetComponentInChildren that checks this GameObject first and can also search inactive children
		/// </summary>
		public static T GetComponentInChildren<T>(this Component component, bool includeInactive) where T : Component
		{
			if (component == null)
			{
				return null;
			}

			// When includeInactive is false, this defers to Unity's own search, which skips
			// inactive objects.
			if (includeInactive)
			{
				var result = component.GetComponent<T>();
				// Don't worry about checking inactive on this GameObject since it's already disabled
				if (result == null)
				{
					// Otherwise checks this object, then each direct child in sibling order,
					// searching that child's whole subtree with inactive objects included. It
					// stops at the first hit, so a deep match under an earlier child wins over a
					// shallow match under a later one.
					var hierarchy = component.GetComponent<Transform>();
					foreach (Transform child in hierarchy)
					{
						result = child.GetComponentInChildren<T>(true);

						if (result != null)
						{
							break;
						}
					}
				}

				return result;
			}

			return component.GetComponentInChildren<T>();
		}

		/// <summary>
		/// A GetComponentInChildren that checks this GameObject first and can also search inactive children
		/// </summary>
		public static T GetComponentInChildren<T>(this GameObject gameObject, bool includeInactive) where T : Component
		{
			if (gameObject == null)
			{
				return null;
			}

			// Same logic as the Component overload, starting from the GameObject itself.
			if (includeInactive)
			{
				var result = gameObject.GetComponent<T>();
				// Don't worry about checking inactive on this GameObject since it's already disabled
				if (result == null)
				{
					var hierarchy = gameObject.GetComponent<Transform>();
					foreach (Transform child in hierarchy)
					{
						result = child.GetComponentInChildren<T>(true);

						if (result != null)
						{
							break;
						}
					}
				}

				return result;
			}

			return gameObject.GetComponentInChildren<T>();
		}

		#endregion GetComponentInChildren/InSiblings

		#region GetComponentInParent/InSiblings

		/// <summary>
		/// A GetComponentInParent that checks this GameObject first and can also search inactive parents
		/// </summary>
		public static T GetComponentInParent<T>(this Component component, bool includeInactive) where T : Component
		{
			if (component == null)
			{
				return null;
			}

			// With includeInactive, checks this object and then each ancestor in turn with plain
			// GetComponent, which ignores active state, returning the nearest match. If the chain
			// reaches the root without a match, the result is null.
			if (includeInactive)
			{
				var result = component.GetComponent<T>();
				if (result == null)
				{
					var hierarchy = component.GetComponent<Transform>().parent;
					while (hierarchy != null)
					{
						result = hierarchy.GetComponent<T>();
						if (result != null)
						{
							break;
						}

						hierarchy = hierarchy.parent;
					}
				}

				return result;
			}

			return component.GetComponentInParent<T>();
		}

		/// <summary>
		/// A GetComponentInParent that checks this GameObject first and can also search inactive parents
		/// </summary>
		public static T GetComponentInParent<T>(this GameObject gameObject, bool includeInactive) where T : Component
		{
			if (gameObject == null)
			{
				return null;
			}

			// Mirrors the Component overload above.
			if (includeInactive)
			{
				var result = gameObject.GetComponent<T>();
				if (result == null)
				{
					var hierarchy = gameObject.GetComponent<Transform>().parent;
					while (hierarchy != null)
					{
						result = hierarchy.GetComponent<T>();
						if (result != null)
						{
							break;
						}

						hierarchy = hierarchy.parent;
					}
				}

				return result;
			}

			return gameObject.GetComponentInParent<T>();
		}

		#endregion GetComponentInParent/InSiblings

		#region GetComponentInSiblings

		/// <summary>
		/// Basically a GetComponentInChildren that ignores the child component
		/// </summary>
		public static T GetComponentInSiblings<T>(this Component component, bool includeSelf) where T : Component
		{
			if (component == null)
			{
				return null;
			}

			return component.gameObject.GetComponentInSiblings<T>(includeSelf);
		}

		/// <summary>
		/// Basically a GetComponentInChildren that ignores the child GameObject
		/// </summary>
		public static T GetComponentInSiblings<T>(this GameObject gameObject, bool includeSelf) where T : Component
		{
			if (gameObject == null)
			{
				return null;
			}

			// Scans the parent's children in sibling order and returns the first one carrying T,
			// skipping this object unless includeSelf is set. Only the siblings themselves are
			// checked, not their descendants. A root object has no siblings, so it can only match
			// itself, and only when includeSelf is true.
			var self = gameObject.transform;
			var parent = self.parent;
			T result = null;

			if (parent != null)
			{
				for (int i = 0; i < parent.childCount; ++i)
				{
					var child = parent.GetChild(i);

					if (child == self && !includeSelf)
					{
						continue;
					}

					result = child.GetComponent<T>();
					if (result != null)
					{
						break;
					}
				}
			}
			else if (includeSelf)
			{
				result = self.GetComponent<T>();
			}

			return result;
		}

		/// <summary>
		/// Basically a GetComponentInChildren that ignores the child component
		/// </summary>
		public static T[] GetComponentsInSiblings<T>(this Component component, bool includeSelf) where T : Component
		{
			if (component == null)
			{
				return new T[0];
			}

			return component.gameObject.GetComponentsInSiblings<T>(includeSelf);
		}

		/// <summary>
		/// Basically a GetComponentInChildren that ignores the child GameObject
		/// </summary>
		public static T[] GetComponentsInSiblings<T>(this GameObject gameObject, bool includeSelf) where T : Component
		{
			if (gameObject == null)
			{
				return new T[0];
			}

			// Same scan as the single-result version, but it collects every match in sibling order
			// instead of stopping at the first.
			var self = gameObject.transform;
			var parent = self.parent;
			var results = new List<T>();

			if (parent != null)
			{
				for (int i = 0; i < parent.childCount; ++i)
				{
					var child = parent.GetChild(i);

					if (child == self && !includeSelf)
					{
						continue;
					}

					var childComponent = child.GetComponent<T>();

					if (childComponent != null)
					{
						results.Add(childComponent);
					}
				}
			}
			else if (includeSelf)
			{
				var component = self.GetComponent<T>();

				if (component != null)
				{
					results.Add(component);
				}
			}

			return results.ToArray();
		}

		#endregion GetComponentInSiblings

		#endregion GetComponent Helpers

		#region Reflection Helpers

		/// <summary>
		/// These overloads funnel into the generic InvokeMethod&lt;T&gt; below. A missing parameter
		/// list reaches it as a null array, which MethodInfo.Invoke accepts for parameterless
		/// methods.
		/// </summary>
		public static bool InvokeMethod(System.Object obj, string methodName)
		{
			return InvokeMethod(obj, methodName, null);
		}

		public static bool InvokeMethod(System.Object obj, string methodName, params System.Object[] parameters)
		{
			System.Object returnObj;
			return InvokeMethod<System.Object>(obj, methodName, out returnObj, parameters);
		}

		public static bool InvokeMethod(System.Object obj, string methodName, out System.Object returnObj)
		{
			return InvokeMethod<System.Object>(obj, methodName, out returnObj);
		}

		public static bool InvokeMethod(System.Object obj, string methodName, out System.Object returnObj, params System.Object[] parameters)
		{
			return InvokeMethod<System.Object>(obj, methodName, out returnObj, parameters);
		}

		public static bool InvokeMethod<T>(System.Object obj, string methodName, out T returnObj)
		{
			return InvokeMethod<T>(obj, methodName, out returnObj, null);
		}

		/// <summary>
		/// Looks up an instance method by name on the runtime type, public or not; static methods
		/// are not found. Returns false, with returnObj at its default, when obj is null or no
		/// method matches, and returns true after invoking. Reflection exceptions pass through: an
		/// overloaded name throws AmbiguousMatchException, an exception inside the method arrives
		/// wrapped in TargetInvocationException, and a result not castable to T throws
		/// InvalidCastException.
		/// </summary>
		public static bool InvokeMethod<T>(System.Object obj, string methodName, out T returnObj, params System.Object[] parameters)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

			returnObj = default(T);

			if (obj == null)
			{
				return false;
			}

			var method = obj.GetType().GetMethod(methodName, flags);

			if (method != null)
			{
				// A void method returns null here, which becomes null for a reference-type T.
				returnObj = (T)method.Invoke(obj, parameters);
				return true;
			}

			return false;
		}

		#endregion Reflection Helpers

		#region Canvas Helpers

		/// <summary>
		/// Maps a world point to coordinates centred on the canvas: it scales the viewport position
		/// (0..1) by the canvas RectTransform's sizeDelta and subtracts half of it. Example:
		/// sizeDelta 1920x1080 and viewport (0.75, 0.5) give (1440 - 960, 540 - 540) = (480, 0). A
		/// null camera falls back to Camera.main.
		/// </summary>
		public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition, Camera camera)
		{
			if (camera == null)
			{
				camera = Camera.main;
			}

			Vector3 viewportPosition = camera.WorldToViewportPoint(worldPosition);

			var canvasRect = canvas.GetComponent<RectTransform>();

			// Adjust for canvas scaling since we're sizing via SizeDelta not scale
			return new Vector2((viewportPosition.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f), // X
				(viewportPosition.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f)); // Y
		}

		/// <summary>
		/// Uses Camera.main through the overload above.
		/// </summary>
		public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition)
		{
			return canvas.WorldToCanvas(worldPosition, null);
		}

		#endregion Canvas Helpers

		#region Scroll Rect Helpers

		/// <summary>
		/// Cached lookup of ScrollRect's private drag field. It is filled on the first IsDragging
		/// call and shared by every later call.
		/// </summary>
		private static FieldInfo draggingFieldInfo;

		/// <summary>
		/// Determines if the scroll rect is being dragged
		/// </summary>
		/// <param name="scrollRect">The scroll rect component to check</param>
		/// <returns>Whether the scroll rect is being dragged</returns>
		public static bool IsDragging(this ScrollRect scrollRect)
		{
			// Unity's bool conversion treats a destroyed ScrollRect as missing, so this returns
			// false.
			if (!scrollRect)
			{
				return false;
			}

			if (draggingFieldInfo == null)
			{
				draggingFieldInfo = typeof(ScrollRect).GetField("m_Dragging", BindingFlags.Instance | BindingFlags.NonPublic);
			}

			// The FieldInfo describes the type, so one cache serves every instance, while the
			// value read here comes from this particular ScrollRect.
			return (bool)draggingFieldInfo.GetValue(scrollRect);
		}

		#endregion Scroll Rect Helpers

		#region Color Helpers

		/// <summary>
		/// Converts each channel from 0..1 to 0..255 by truncating, then writes two uppercase hex
		/// digits per channel in RGBA order. Example: Color(1, 0.5, 0, 1) gives 255, 127, 0, 255,
		/// which becomes "FF7F00FF".
		/// </summary>
		public static string ToHex(this Color color)
		{
			int r = (int)(color.r * 255);
			int g = (int)(color.g * 255);
			int b = (int)(color.b * 255);
			int a = (int)(color.a * 255);

			return r.ToString("X2") + g.ToString("X2") + b.ToString("X2") + a.ToString("X2");
		}

		#endregion Color Helpers
	}
}
