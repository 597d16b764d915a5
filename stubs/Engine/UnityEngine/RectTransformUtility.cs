// Stand-in for UnityEngine.RectTransformUtility (Unity UI module): screen points and RectTransform
// space. No projection is simulated: screen pixels and world units coincide (the Screen Space
// Overlay case), whatever camera is given.
namespace UnityEngine;

public static class RectTransformUtility
{
    public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;

    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
    {
        localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
        return true;
    }
}
