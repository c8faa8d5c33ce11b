// Stand-in for UnityEngine's Sprite: an image asset; only its identity is used.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
