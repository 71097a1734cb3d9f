// Part of the plain stand-in for the Unity engine: a UI image is a plain component here.
namespace UnityEngine.UI;

public class Image : Component
{
}
