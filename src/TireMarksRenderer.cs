using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// Draws tyre marks as strips of quads in the mesh of its MeshFilter. AddMark appends a point to
	/// a strip (lastIndex -1 starts a new one) and returns the point's index, which the next call
	/// passes back. Points are kept in world space in a ring of maxMarks, the oldest reused first.
	/// </summary>
	public class TireMarksRenderer : MonoBehaviour
	{
		public int maxMarks = 512;
		/// <summary>
		/// A point closer than this to the last one of its strip is not added.
		/// </summary>
		public float minDistance = 0.1f;
		/// <summary>
		/// Lifts the marks along the ground normal so they do not sink into the road.
		/// </summary>
		public float groundOffset = 0.02f;

		private MarkPoint[] marks;
		private int nextIndex;
		private float alpha = 1f;
		private bool dirty;
		private Mesh mesh;
		private Vector3[] vertices;
		private Color[] colors;
		private int[] triangles;

		void OnEnable()
		{
			// A renderer taken again from the pool starts empty and opaque.
			Clear();
			SetAlpha(1f);
		}

		public int AddMark(Vector3 pos, Vector3 normal, float intensity, float width, int lastIndex)
		{
			if (marks == null)
			{
				Clear();
			}
			if (intensity <= 0f)
			{
				return -1;
			}
			MarkPoint last = lastIndex >= 0 && lastIndex < marks.Length ? marks[lastIndex] : null;
			pos += normal * groundOffset;
			if (last != null && (pos - last.pos).sqrMagnitude < minDistance * minDistance)
			{
				return lastIndex;
			}

			int index = nextIndex;
			nextIndex = (nextIndex + 1) % marks.Length;
			// The slot being reused may be the start of the next point's segment: that link is cut.
			MarkPoint following = marks[nextIndex];
			if (following.lastIndex == index)
			{
				following.lastIndex = -1;
				SetQuad(nextIndex);
			}

			MarkPoint mark = marks[index];
			mark.pos = pos;
			mark.normal = normal;
			mark.intensity = Mathf.Clamp01(intensity);
			mark.lastIndex = last != null ? lastIndex : -1;
			if (last == null)
			{
				mark.posl = pos;
				mark.posr = pos;
			}
			else
			{
				Vector3 side = Vector3.Cross(pos - last.pos, normal).normalized * (width * 0.5f);
				mark.posl = pos - side;
				mark.posr = pos + side;
				if (last.lastIndex < 0)
				{
					// The first point of a strip gets its width once the direction is known.
					last.posl = last.pos - side;
					last.posr = last.pos + side;
				}
			}
			SetQuad(index);
			return index;
		}

		/// <summary>
		/// Fades every mark: the colour alpha of the renderer's material.
		/// </summary>
		public void SetAlpha(float a)
		{
			alpha = Mathf.Clamp01(a);
			Renderer r = GetComponent<Renderer>();
			if (r != null && r.material != null)
			{
				Color c = r.material.color;
				c.a = alpha;
				r.material.color = c;
			}
		}

		void LateUpdate()
		{
			if (!dirty)
			{
				return;
			}
			dirty = false;
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
			{
				return;
			}
			if (mesh == null)
			{
				mesh = new Mesh();
				filter.mesh = mesh;
			}
			Vector3[] local = new Vector3[vertices.Length];
			for (int i = 0; i < vertices.Length; i++)
			{
				local[i] = transform.InverseTransformPoint(vertices[i]);
			}
			mesh.vertices = local;
			mesh.colors = colors;
			mesh.triangles = triangles;
		}

		// Each point owns one quad, from the previous point of its strip to itself; a strip start
		// owns a quad of no area.
		private void SetQuad(int index)
		{
			MarkPoint mark = marks[index];
			MarkPoint last = mark.lastIndex >= 0 ? marks[mark.lastIndex] : mark;
			int v = index * 4;
			vertices[v] = last.posl;
			vertices[v + 1] = last.posr;
			vertices[v + 2] = mark.posl;
			vertices[v + 3] = mark.posr;
			colors[v] = colors[v + 1] = new Color(1f, 1f, 1f, last.intensity);
			colors[v + 2] = colors[v + 3] = new Color(1f, 1f, 1f, mark.intensity);
			dirty = true;
		}

		private void Clear()
		{
			int count = Mathf.Max(2, maxMarks);
			marks = new MarkPoint[count];
			vertices = new Vector3[count * 4];
			colors = new Color[count * 4];
			triangles = new int[count * 6];
			for (int i = 0; i < count; i++)
			{
				marks[i] = new MarkPoint();
				marks[i].lastIndex = -1;
				int v = i * 4;
				int t = i * 6;
				triangles[t] = v;
				triangles[t + 1] = v + 2;
				triangles[t + 2] = v + 1;
				triangles[t + 3] = v + 2;
				triangles[t + 4] = v + 3;
				triangles[t + 5] = v + 1;
			}
			nextIndex = 0;
			dirty = true;
		}
	}
}
