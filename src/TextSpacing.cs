/*
 * Widens UI text by shifting each character's quad to the right by _textSpacing times its index,
 * so the first character stays put.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
 

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing = 1f;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || vh.currentVertCount == 0)
            return;

       
        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);
         
       
        // The stream is a triangle list with six vertices per quad, so its length equals the index
        // count.
        int currentVertCount = vh.currentIndexCount;
        UIVertex uiVertex;

       //一个矩形，2个三角面，6个顶点
        for (int index = 6; index < currentVertCount; index++)
        {
            uiVertex = vertexList[index];
            uiVertex.position += new Vector3(_textSpacing * (index / 6), 0, 0);
            vertexList[index] = uiVertex;//设置顶点
            // Stream slots 0 to 2 map to quad vertices 0 to 2, and slot 4 maps to vertex 3; slots
            // 3 and 5 repeat vertices 2 and 0. For example, index 10 is quad 1, slot 4, which is
            // vertex 7.
            if (index % 6 <= 2)
            {
                vh.SetUIVertex(uiVertex, index / 6 * 4 + index % 6);
            }

            if (index % 6 == 4)
            {
                vh.SetUIVertex(uiVertex, index / 6 * 4 + index % 6 - 1);
            }
        }
       
    }
}
