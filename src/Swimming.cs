/*
 * Moves the object toward wherever facingCam points, turning at most steeringAngleRads per second,
 * and slides along walls. Five short rays along the camera's forward, up, down, right and left
 * axes find nearby surfaces. When any ray hits, the heading becomes the average of its projections
 * onto those surfaces' planes, and the step is taken only if a final ray along that heading is
 * clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class Swimming : MonoBehaviour
{
  public Transform facingCam;

  public float currentSpeed = 5;

  public float steeringAngleRads = 4;
  public float skinWidth = 0.25f;

  private Vector3 currentHeading;
  private Vector3 desiredHeading;

  // Start is called before the first frame update
  void Start()
  {
    currentHeading = desiredHeading = facingCam.forward;
  }

  // Update is called once per frame
  void Update()
  {
    desiredHeading = facingCam.forward;
    currentHeading = Vector3.RotateTowards(currentHeading, desiredHeading, (steeringAngleRads * Time.deltaTime), 0);

    var castDirections = new List<Vector3>{
      facingCam.forward,
      facingCam.up,
      facingCam.up * -1,
      facingCam.right,
      facingCam.right * -1
    };
    var casts = new List<RaycastHit>();
    bool hitCast = false;
    foreach (var dir in castDirections )
    {

      var ray = new Ray(transform.position, dir);

      RaycastHit hit;

      // Ray length is this frame's travel plus skinWidth: speed 5 over 0.02 s gives 0.1 + 0.25 =
      // 0.35 units.
      if (Physics.Raycast(ray, out hit, (currentSpeed * Time.deltaTime) + skinWidth))
      {
        hitCast = true;
        casts.Add(hit);
      }
    }

    Vector3 finalHeading = currentHeading;
    if (hitCast)
    {
      Vector3 projectedTest = Vector3.zero;
      foreach (var cast in casts)
      {
        Vector3 projectedNormal = Math3d.ProjectVectorOnPlane(cast.normal, currentHeading);
        projectedTest += projectedNormal;
      }

      // The average is not renormalized, so a length below one shortens the step.
      projectedTest /= casts.Count;
      finalHeading = projectedTest;

    }

    var finalRay = new Ray(transform.position, finalHeading);
    if (!Physics.Raycast(finalRay, (currentSpeed * Time.deltaTime) + skinWidth))
    {
      transform.position += finalHeading * currentSpeed * Time.deltaTime;
    }

  }
}
