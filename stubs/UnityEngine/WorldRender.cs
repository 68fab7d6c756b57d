// Stand-in for the Unity engine (no rendering): renderers and their materials, mesh filters, text meshes and particle systems.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
		Material[] m_materials = new Material[0];
		bool[] m_instanced = new bool[0];       // the slot holds this renderer's own copy

		// First access copies each assigned (shared) material into this renderer's own, as Unity.
		public Material material
		{
			get
			{
				if (m_materials.Length == 0) return null;
				Instance(0);
				return m_materials[0];
			}
			set
			{
				if (m_materials.Length == 0) materials = new Material[1];
				m_materials[0] = value;
				m_instanced[0] = false;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++) Instance(i);
				return (Material[])m_materials.Clone();
			}
			set
			{
				m_materials = (Material[])value.Clone();
				m_instanced = new bool[value.Length];
			}
		}

		void Instance(int i)
		{
			if (m_instanced[i] || m_materials[i] == null) return;
			Material m = new Material(m_materials[i]);
			m.name = m_materials[i].name + " (Instance)";
			m_materials[i] = m;
			m_instanced[i] = true;
		}

		// A clone shares the original's materials until it asks for its own.
		internal override void CopyFrom(Component src)
		{
			base.CopyFrom(src);
			m_materials = (Material[])m_materials.Clone();
			m_instanced = new bool[m_materials.Length];
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	// Unity 4's legacy particle renderer.
	public class ParticleRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		bool m_instanced;

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set
			{
				m_mesh = value;
				m_instanced = false;
			}
		}

		// First access copies the shared mesh into this filter's own (as Unity).
		public Mesh mesh
		{
			get
			{
				if (m_mesh != null && !m_instanced)
				{
					m_mesh = (Mesh)m_mesh.Copy(m_mesh.name + " Instance");
					m_instanced = true;
				}
				return m_mesh;
			}
			set { sharedMesh = value; }
		}

		internal override void CopyFrom(Component src)
		{
			base.CopyFrom(src);
			m_instanced = false;
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	// Keeps its playing state only; nothing is simulated. Play and Stop include child systems.
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool playOnAwake = true;
		bool m_playing;

		public bool isPlaying { get { return m_playing; } }

		public void Play() { SetPlaying(true); }
		public void Stop() { SetPlaying(false); }

		void SetPlaying(bool playing)
		{
			foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) p.m_playing = playing;
		}

		// Play On Awake starts it each time its object becomes active; deactivation stops it.
		internal override void EngineActivated(bool active) { m_playing = active && playOnAwake; }
	}
}
