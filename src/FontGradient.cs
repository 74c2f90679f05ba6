/*
 * Recolours a UI graphic's mesh as a vertical gradient, with bottomColor at the lowest vertex and
 * topColor at the highest. ModifyMesh first scans the vertex stream for the lowest and highest y.
 * It then sets each vertex colour by where its y falls between them, which replaces any colour the
 * vertex had before.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/FontGradient")]
public class FontGradient : BaseMeshEffect
{
    [SerializeField]
    public Color32 topColor = Color.white;
    [SerializeField]
    public Color32 bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper helper)
    {

        if (!IsActive() || helper.currentVertCount == 0)
        {
            return;
        }

        List<UIVertex> vertices = new List<UIVertex>();
        helper.GetUIVertexStream(vertices);

        // Both extents start at the first vertex, which the zero-count check above guarantees is
        // there.
        var bottomY = vertices[0].position.y;
        var topY = vertices[0].position.y;

        for (int i = 1; i < vertices.Count; i++)
        {
            var y = vertices[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        // For a single-line flat mesh height is zero, and every vertex takes the bottom colour.
        var height = topY - bottomY;

        var vertex = new UIVertex();
        for (int i = 0; i < helper.currentVertCount; i++)
        {
            helper.PopulateUIVertex(ref vertex, i);
            // Example: with bottomY 0 and topY 20, a vertex at y 5 gets t = 0.25, a quarter of the
            // way from bottomColor to topColor.
            vertex.color = Color32.Lerp(bottomColor, topColor, height > 0 ? (vertex.position.y - bottomY) / height : 0);
            helper.SetUIVertex(vertex, i);
        }
    }
}
