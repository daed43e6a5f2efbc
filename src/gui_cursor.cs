/*
 * Shows a link cursor texture in place of the system cursor until the mouse moves. SetLink records
 * the mouse position and loads the sibling component's cursor_link texture. OnGUI falls back to
 * cursor_default once the mouse leaves that position, so SetLink must be called again to keep the
 * link cursor.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class gui_cursor : MonoBehaviour
{
    public Texture cursor;

    public object gui;

    public Vector3 cursor_pos;

    public void Start()
    {
        gui = GetComponent("gui");
        cursor = (Texture)RuntimeServices.Coerce(RuntimeServices.GetProperty(gui, "cursor_default"), typeof(Texture));
    }

    public void OnGUI()
    {
        // Any movement from the position stored by SetLink restores the default texture.
        if (cursor_pos != Input.mousePosition)
            cursor = (Texture)
                RuntimeServices.Coerce(RuntimeServices.GetProperty(gui, "cursor_default"),
                    typeof(Texture)); //set normal cursor and do not override

        GUI.depth = -100;

        if (!RuntimeServices.EqualityOperator(cursor, RuntimeServices.GetProperty(gui, "cursor_default")))
        {
            GUI.DrawTexture(
                new Rect(Input.mousePosition.x - cursor.width / 2,
                    Input.mousePosition.y * -1f + (float)Screen.height, (float)cursor.width, (float)cursor.height),
                cursor);
            Screen.showCursor = false;
        }
        else
        {
            Screen.showCursor = true;
        }
    }

    public void SetLink()
    {
        cursor_pos = Input.mousePosition;
        cursor = (Texture)
            RuntimeServices.Coerce(RuntimeServices.GetProperty(gui, "cursor_link"),
                typeof(Texture));
    }
}
