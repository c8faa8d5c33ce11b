// Stand-in for UnityEngine's renderers and their materials (Renderer, MeshRenderer, Material): they hold what is set on
// them; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;

		// The stand-in's own, for hosts (a Material needs a Shader in Unity).
		public Material()
		{
		}

		public Material(Material source)
		{
			color = source.color;
		}
	}

	public class Renderer : Component
	{
		public Material[] materials = new Material[0];
	}

	public class MeshRenderer : Renderer
	{
	}
}
