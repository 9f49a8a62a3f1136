/*
 * Keeps per-object copies of materials, so one model can be faded without touching shared assets.
 * Store clones every renderer material in a hierarchy and records each copy's original shader and
 * colour. ChangeTransparent, ChangeShader and ChangeAlpha alter the copies, and the Resume methods
 * restore the recorded values. Awake either builds the list or completes pairs set in the
 * Inspector, and OnDestroy destroys the copies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MatStore : MonoBehaviour {

    public bool autoStoreOnAwake = false;
    public List<MaterialStorePair> shaderList;
	
	private Shader shaderTransparent;

    void Awake()
    {
        shaderTransparent = Shader.Find("Legacy Shaders/Transparent/Diffuse");
		// An empty list is replaced by a new one, which is filled from the whole hierarchy only if
		// autoStoreOnAwake is set.
		if (null==shaderList || 0==shaderList.Count) {
            shaderList = new List<MaterialStorePair>();
            if (autoStoreOnAwake) {
                Store();
            }
        }
        else {
            MaterialStorePair sp = null;
            for (int i = 0; i < shaderList.Count; ++i)
            {
                sp = shaderList[i];
				// For pairs set in the Inspector, complete ones are kept as they are. Pairs with
				// no transform, renderer or shared material are skipped. Otherwise a missing
				// material becomes a fresh copy of the renderer's shared material, and a missing
				// shader is taken from that material. m_color stays as serialized.
				if (null!=sp.m_mat && null!=sp.m_shader) {
					continue;
				}
				if (null==sp.m_tf) {
					continue;
				}
				
				Renderer renderer = sp.m_tf.GetComponent<Renderer>();
				if (!renderer || null==renderer.sharedMaterial) {
                    continue;
                }
				if (null==sp.m_mat) {
					renderer.sharedMaterial = new Material(renderer.sharedMaterial);
					sp.m_mat = renderer.sharedMaterial;
				}
				if (null==sp.m_shader) {
					sp.m_shader = sp.m_mat.shader;
				}
            }
        }
    }

    void OnDestroy()
    {
        if (shaderList != null) {
            for (int i = 0; i < shaderList.Count; ++i) {
                Destroy(shaderList[i].m_mat);
            }
            shaderList.Clear();
        }
    }

    public void Store()
    {
        Store(transform);
    }

    public void Store(Transform tf)
    {
        Renderer renderer = tf.GetComponent<Renderer>();
        if (renderer) {
            Material[] mats = new Material[renderer.sharedMaterials.Length];
			Material mat;
            for (int i = 0; i < renderer.sharedMaterials.Length; ++i)
            {
				mat = new Material(renderer.sharedMaterials[i]);
                mats[i] = mat;
                // Each call appends pairs, so a second call clones the current copies and adds new
                // entries for them.
                shaderList.Add(new MaterialStorePair(tf, mat, mat.shader, mat.color));
            }
            renderer.sharedMaterials = mats;
        }

        for (int i = 0; i < tf.childCount; ++i) {
            Store(tf.GetChild(i));
        }
    }

    public void ChangeTransparent(float alpha)
    {
		// Any alpha below 1 switches to the transparent shader. An alpha of 1 or more restores the
		// recorded shader and colour; for example, 0.4 fades the model and 1 returns it to opaque.
		if (alpha < 1f) {
			ChangeShader(shaderTransparent);
			ChangeAlpha(alpha);
		}
		else {
			ResumeShader();
			ResumeAlpha();
		}
    }

    public void ChangeShader(Shader shader)
    {
        for (int i = 0; i < shaderList.Count; ++i)
        {
			if (null==shaderList[i].m_mat) {
				continue;
			}
            shaderList[i].m_mat.shader = shader;
        }
    }

    public void ResumeShader()
    {
        for (int i = 0; i < shaderList.Count; ++i) 
        {
			if (null==shaderList[i].m_mat) {
				continue;
			}
            shaderList[i].m_mat.shader = shaderList[i].m_shader;
        }
    }

    public void ChangeAlpha(float alpha)
    {
        for(int i = 0; i < shaderList.Count; ++i)
        {
			if (null==shaderList[i].m_mat) {
				continue;
			}
			Color color = shaderList[i].m_mat.color;
			color.a = alpha;
			// Only alpha changes and RGB is kept; for example, (1,0.5,0,1) with alpha 0.4 becomes
			// (1,0.5,0,0.4).
			shaderList[i].m_mat.SetColor("_Color", color);
        }
    }

    public void ResumeAlpha()
    {
        for (int i = 0; i < shaderList.Count; ++i)
        {
			if (null!=shaderList[i].m_mat) {
				// Restores the full recorded colour, which undoes ChangeAlpha.
				shaderList[i].m_mat.color = shaderList[i].m_color;
			}
        }
    }


    [Serializable]
    public class MaterialStorePair
    {
        public Transform m_tf;
        public Material m_mat;
        public Shader m_shader;
        public Color m_color;
		
		public MaterialStorePair(){
			
		}
		public MaterialStorePair(Transform tf, Material mat, Shader shader, Color color) {
			this.m_tf = tf;
			this.m_mat = mat;
			this.m_shader = shader;
			this.m_color = color;
		}
    }
}
