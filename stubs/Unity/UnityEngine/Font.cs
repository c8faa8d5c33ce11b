// Stand-in for UnityEngine's Font: a font asset; only its identity is used.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
