using UnityEngine;

/// <summary>
/// Image effect on the player camera: greys the camera image by desaturateAmount (0 none, 1 grey),
/// blitting through a material made from the Hidden/Desaturate shader (Desaturate.shader).
/// </summary>
public class DesaturateEffect : MonoBehaviour {

	public float desaturateAmount;
	public Shader shader;

	private Material material;

	void Start () {
		if (shader == null)
			shader = Shader.Find("Hidden/Desaturate");
		material = new Material(shader);
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		material.SetFloat("_Amount", desaturateAmount);
		Graphics.Blit(source, destination, material);
	}
}
