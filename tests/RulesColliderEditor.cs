/*
 * Checks how a rectangle drawn in the collider editor is stored as offsets from the shown instance
 * and redrawn from them. xUnit makes a new instance for each test, so the field initialisers start
 * a fresh collider-editor scene and fetch its ColliderEditorUI each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesColliderEditor
{
    private readonly Host host = Scene.Start("collider-editor");
    private readonly ColliderEditorUI editor = Host.Find("Canvas").GetComponent<ColliderEditorUI>();

    private List<ColliderUIData> Bars()
    {
        // Entries are read by child index, so their order is the content's child order.
        return Enumerable.Range(0, editor.content.childCount).Select(i => editor.content.GetChild(i).GetComponent<ColliderUIData>()).ToList();
    }

    private static float[] Offsets(ColliderUIData bar)
    {
        return new[] { bar.x1, bar.y1, bar.x2, bar.y2, bar.x3, bar.y3, bar.x4, bar.y4 };
    }

    private static Color TextColor(ColliderUIData bar)
    {
        return bar.transform.Find("Text").GetComponent<Text>().color;
    }

    // Presses at one world point and drags to another, 108 pixels a unit from the screen's centre.
    private void Drag(float x0, float y0, float x1, float y1)
    {
        host.Run(string.Format("mouse {0} {1}", 960 + 108 * x0, 540 + 108 * y0));
        host.Run("button 0 down");
        host.Run(string.Format("mouse {0} {1}", 960 + 108 * x1, 540 + 108 * y1));
        host.Run("button 0 up");
    }

    [Fact]
    public void AddProductStoresTheCornersOffsetsFromTheShownInstance()
    {
        // The instance stands at (2,1); the rectangle is drawn from (3,0) up and left to (0,3).
        Drag(3, 0, 0, 3);
        host.Run("click addProdcut");
        ColliderUIData bar = Bars()[0];
        // With press (3, 0), release (0, 3) and the instance at (2, 1): x1 = 2 - 3 = -1, y1 = 0 -
        // 1 = -1, x2 = 0 - 2 = -2 and y3 = 1 - 3 = -2. y2, x3, x4 and y4 repeat y1, x2, x1 and y3.
        Assert.Equal(new[] { -1f, -1f, -2f, -1f, -2f, -2f, -1f, -2f }, Offsets(bar), new FloatComparer(1e-4f));
        Assert.Equal(ColliderTypeStr.Rectancle, bar.colliderType);
        Assert.Equal(Color.red, TextColor(bar));
        // Shown again, the rectangle is where it was drawn.
        host.Run("click preBtn");
        host.Run("click nextBtn");
        LineRenderer line = Assert.Single(Rules.Roots("prefabs(Clone)")).GetComponent<LineRenderer>();
        // The outline runs from the press point to (release x, press y), then the release point,
        // then (press x, release y), and back to the press point.
        Vector3[] corners = { new Vector3(3, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 3, 0), new Vector3(3, 3, 0), new Vector3(3, 0, 0) };
        for (int i = 0; i < corners.Length; i++)
        {
            Rules.Near(corners[i], line.GetPosition(i));
        }
    }
}
