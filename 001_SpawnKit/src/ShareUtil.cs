/*
 * Static helpers. Two of them remove every handler from an event field passed by reference. The
 * rest apply alpha, shadow settings or a layer to a transform and, by recursion, to all its
 * descendants.
 */
using UnityEngine;
using System;

	public class ShareUtil
	{
		
		public static void ClearEventLinker(ref EventHandler evt)
		{
			if(null==evt) {
				return;
			}
			// Each delegate in the invocation list is subtracted, last first, so evt ends up null
			// and the caller's variable is updated through ref.
			Delegate[] invList = evt.GetInvocationList();
			if(invList.Length==0) {
				return;
			}
			for(int i=invList.Length-1; i>=0; i--) {
				evt -= (EventHandler)invList[i];
			}
		}
		
		public static void ClearEventLinker<T>(ref EventHandler<T> evt)
			where T : EventArgs
		{
			if(null==evt) {
				return;
			}
			Delegate[] invList = evt.GetInvocationList();
			if(invList.Length==0) {
				return;
			}
			for(int i=invList.Length-1; i>=0; i--) {
				evt -= (EventHandler<T>)invList[i];
			}
		}
		
		
		public static void SetTransparentColor(Transform tf, float alpha) {
        
			Renderer renderer = tf.GetComponent<Renderer>();
	        if (renderer) {
	   
	            // Renderer.materials returns per-renderer instances, so only this object's
	            // materials change. Alpha is written to "_Color" and RGB is kept.
	            for (int i = 0; i < renderer.materials.Length; ++i)
	            {
					Material mat = renderer.materials[i];
					Color tmpColor = mat.color;
					tmpColor.a = alpha;
					mat.SetColor("_Color", tmpColor);
	            }
	        }
			for(int i = 0; i < tf.childCount; ++i) {
	            SetTransparentColor(tf.GetChild(i), alpha);
	        }
		}
		
		public static void SetShadow(Transform tf, bool onFlag)
		{
			
			Renderer renderer = tf.GetComponent<Renderer>();
			if(renderer) {
				if (onFlag) {
					renderer.receiveShadows = true;
					// On turns both shadow receiving and casting on; off turns both off.
					renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				}
				else {
					renderer.receiveShadows = false;
					renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}
			}
	        
			for(int i = 0; i < tf.childCount; ++i) {
	            SetShadow(tf.GetChild(i), onFlag);
	        }
		}
		
		public static void SetLayer(Transform tf, string layer)
		{
			if(string.IsNullOrEmpty(layer)) {
				return;
			}
			// NameToLayer returns -1 for an unknown name, so an empty or unknown layer name leaves
			// the hierarchy unchanged.
			int layerIndex = LayerMask.NameToLayer(layer);
			if(layerIndex<0) {
				return;
			}
			SetLayer(tf, layerIndex);
		}
		
		public static void SetLayer(Transform tf, int layer) 
		{
			tf.gameObject.layer = layer;
			Transform ttf;
			for(int i = 0; i < tf.childCount; ++i) {
				ttf = tf.GetChild(i);
				ttf.gameObject.layer = layer;
	            SetLayer(ttf, layer);
	        }
		}
}
