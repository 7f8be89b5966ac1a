/*
 * Holds shader, material, texture and mip-map bias settings as inspector fields, runs in edit mode
 * and defines no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProjectToolScript : MonoBehaviour
{
    public float DesiredMipMapBias = -0.3f;
    public Shader DefaultShader;
    public Shader TextShader;
    public Shader CullerShader;
    public Material[] SpecialMaterials;
    public Texture[] SpecialTextures;
}
