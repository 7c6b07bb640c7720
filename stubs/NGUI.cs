// Stand-in for NGUI, the UI renderer: only the members that src/, the example and the tests call.
// It keeps what a widget shows and lays out; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public Dictionary<string, Vector2> spriteSizes = new Dictionary<string, Vector2>();
}

public class UISprite : MonoBehaviour
{
	public UIAtlas atlas;
	public string spriteName;
	public Color color = new Color(1, 1, 1, 1);

	public void MakePixelPerfect()
	{
		if (atlas != null && spriteName != null && atlas.spriteSizes.TryGetValue(spriteName, out Vector2 size))
			transform.localScale = new Vector3(size.x, size.y, 1);
	}
}

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 1;

	public void Reposition()
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).localPosition = new Vector3(0, -i * cellHeight, 0);
	}
}
