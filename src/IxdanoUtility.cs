using UnityEngine;

public class IxdanoUtility
{
	/// <summary>
	/// The rect starts at the style margin. With text, it is sized to the text plus horizontal
	/// padding and wrapped to maxWidth when wider. Empty text gives maxWidth by maxHeight minus the
	/// margins.
	/// </summary>
	public static Rect GetGUIStyleRect( GUIStyle style, string txt, float maxWidth=0, float maxHeight=0 )
	{
		Rect r = new Rect();
		r.x = style.margin.left;
		r.y = style.margin.top;
		
		GUIStyle tmp = new GUIStyle(style);
		tmp.padding.left = 0; tmp.padding.right = 0;
		
		if ( txt != string.Empty ) {
			Vector2 xy = tmp.CalcSize(new GUIContent(txt));
			xy.x += style.padding.left + style.padding.right;
			
			if ( maxWidth != 0 && xy.x > maxWidth ) {
				r.width = maxWidth;
				r.height = style.CalcHeight(new GUIContent(txt), r.width);
			} else {
				r.width = xy.x;
				r.height = xy.y;
			}
		} else {
			r.width = maxWidth - (style.margin.left + style.margin.right);
			r.height = maxHeight - (style.margin.top + style.margin.bottom);
		}
		return r;
	}
	
	/// <summary>
	/// The shadow is drawn first, offset down and right, so the normal text lands on top. Without a
	/// shadow style, the normal style is drawn in black.
	/// </summary>
	public static void GUILabelShadow( Rect r, string s, GUIStyle normalStyle, GUIStyle shadowStyle=null, int offset=2 )
	{
		if ( shadowStyle == null ) {
			shadowStyle = new GUIStyle(normalStyle);
			shadowStyle.normal.textColor = Color.black;
		}
        GUI.Label(new Rect(r.x + offset, r.y+offset, r.width, r.height), s, shadowStyle);
        GUI.Label(r, s, normalStyle);
	}
}
