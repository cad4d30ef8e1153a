/*
 * Mirrors a UI graphic's vertices horizontally, vertically or both about the centre of its
 * RectTransform rect while the mesh is built.
 */
namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(RectTransform), typeof(Graphic))]
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Effects/Flippable")]
    public class UIFlippable : MonoBehaviour, IMeshModifier
    {
        [SerializeField] bool m_Horizontal = false;

        [SerializeField] bool m_Veritical = false;

        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

        public bool vertical { get { return m_Veritical; } set { m_Veritical = value; } }

        /// <summary>
        /// Marks the vertices dirty when inspector values change so that the flip is rebuilt.
        /// </summary>
        protected void OnValidate()
        {
            GetComponent<Graphic>().SetVerticesDirty();
        }

        public void ModifyMesh(VertexHelper verts)
        {
            RectTransform rectTransform = transform as RectTransform;

            for (int i = 0; i < verts.currentVertCount; i++)
            {
                UIVertex vertex = new UIVertex();
                verts.PopulateUIVertex(ref vertex, i);
                // x + (cx - x) * 2 equals 2cx - x. With a rect centre x of 10, a vertex at 30
                // moves to -10, and z is left unchanged.
                vertex.position = new Vector3(
                    m_Horizontal ? (vertex.position.x + (rectTransform.rect.center.x - vertex.position.x) * 2) : vertex.position.x,
                     m_Veritical ? (vertex.position.y + (rectTransform.rect.center.y - vertex.position.y) * 2) : vertex.position.y,
                    vertex.position.z);

                verts.SetUIVertex(vertex, i);
            }
        }


        /// <summary>
        /// The Mesh overload does nothing; only the VertexHelper path flips vertices.
        /// </summary>
        public void ModifyMesh(Mesh mesh)
        {

        }
    }
}
