// Stand-in for the NGUI widgets: components that hold the values the app's scripts set.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}

public class UISprite : MonoBehaviour
{
	public Color color = Color.white;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}
