using UnityEngine;

/// <summary>
/// Extension helpers for Unity components.
/// </summary>
public static class  script_extensions 
{
	/**
	 * Is this gameObject visible from the specified camera?
	 */
	public static bool isVisibleFrom(this Renderer renderer,Camera camera)	
	{
		// Bounds test against the frustum planes; true when the renderer's box overlaps the view,
		// even if it is hidden behind other objects.
		var planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
	}
}
