/*
 * Keeps a screen-sized render texture holding a snapshot of this camera's view: on awake and
 * whenever BallGameState raises OnGameStarted, the camera renders into the texture for one frame
 * and then goes back to the screen. The texture is released on destroy.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotCamera : MonoBehaviour
{
	public RenderTexture texture;
	new Camera camera;

	public RenderTexture Texture
	{
		get
		{
			return texture;
		}
	}

	void Awake()
	{
		texture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
		texture.useMipMap = false;
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.filterMode = FilterMode.Point;

		camera = GetComponent<Camera>();

		RenderToTexture();
		BallGameState.instance.OnGameStarted.AddListener(RenderToTexture);
	}

	void OnDestroy()
	{
		texture.Release();
	}

	public void RenderToTexture()
	{
		StartCoroutine(renderToTexture());
	}

	IEnumerator renderToTexture()
	{
		camera.targetTexture = texture;
		yield return new WaitForEndOfFrame();
		camera.targetTexture = null;
		yield return new WaitForEndOfFrame();
	}
}
