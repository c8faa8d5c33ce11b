// Stand-in for UnityEngine's Sprite: an image asset, or a rectangle of a texture made by Sprite.Create.
namespace UnityEngine
{
	public class Sprite : Object
	{
		private Texture2D m_texture;
		private Rect m_rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_texture = texture;
			sprite.m_rect = rect;
			return sprite;
		}
	}
}
