/*
 * Samples one collider's thickness over a grid of rays spanning a spotlight's cone and saves the
 * result as a PNG. Setting Render starts the CastRay coroutine, which relies on the Light found on
 * this object in Start. Each ray is cast forward from the light to find the entry surface, then
 * backward from the far end of the cone to find the exit surface. A second pass divides each
 * thickness by the greatest one found and writes the result into the red channel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ThicknessMapRenderer : MonoBehaviour
{
    public int Size = 512;
    public string FilePath;
    public Collider RenderCollider;
    public bool Render;
    Light spotLight;
	void Start ()
    {
        spotLight = GetComponent<Light>();
	}

    private class SavedRay
    {
        public bool hit = false;

        public float totalDistance;
        public float outgoingDistance;
        public float incomingDistance;

        public float thickness;
    }

    // Update is called once per frame
    void Update ()
    {
        if(Render)
        {
            // The flag is cleared before the coroutine starts, so each request starts one render.
            Render = false;
            StartCoroutine("CastRay");
        }
    }
    IEnumerator CastRay()
    {
        SavedRay[,] savedRays;
        savedRays = new SavedRay[Size, Size];
        Texture2D generatedTexture = new Texture2D(Size, Size);

        float greatestThickness = 0;

        for (int i = 0; i < Size; i++)
        {
            Debug.Log("CastRay");
            for (int j = 0; j < Size; j++)
            {
                SavedRay ray = new SavedRay();


                Color color = Color.blue;
                float retro = 0;
                float ray1 = 0;
                float ray2 = 0;
                float alpha = 0;

                //get our end point
                Vector3 endPoint = transform.position + transform.forward * spotLight.range;
                // The pixel centre is mapped to -1..1, for example Size 512 and i 0 gives about
                // -0.998, then scaled by tan of the half angle times the range, so the grid spans
                // the cone's square base at full range.
                endPoint += transform.right * (((i + 0.5f) / Size) - 0.5f) * 2 * Mathf.Tan(spotLight.spotAngle / 2 * Mathf.Deg2Rad) * spotLight.range;
                endPoint += transform.up * (((j + 0.5f) / Size) - 0.5f) * 2 * Mathf.Tan(spotLight.spotAngle / 2 * Mathf.Deg2Rad) * spotLight.range;
                float TotalDistance = Vector3.Distance(endPoint, transform.position);

                ray.totalDistance = TotalDistance;
                Ray r1 = new Ray(transform.position, endPoint - transform.position);
                RaycastHit hit1;

                // Collider.Raycast tests only this collider; on a miss hit1 keeps its default
                // value, whose collider is null, so the check below fails.
                RenderCollider.Raycast(r1, out hit1, TotalDistance);

                //if our initial ray hits the target collider
                if (hit1.collider == RenderCollider)
                {
                    ray2 = Vector3.Distance(hit1.point, transform.position) / TotalDistance;
                    //we've hit the collider
                    alpha = 1;
                    ray.hit = true;
                    ray.outgoingDistance = Vector3.Distance(hit1.point, transform.position);
                    Debug.DrawLine(transform.position, hit1.point, Color.green, 0.25f);

                    //do the second check
                    Ray r2 = new Ray(endPoint, transform.position - endPoint);
                    RaycastHit hit2;
                    // Casting from the far end back toward the light finds where the ray leaves
                    // the collider.
                    RenderCollider.Raycast(r2, out hit2, spotLight.range);
                    if (hit2.collider == RenderCollider)
                    {
                        //we're still in the collider
                        ray1 = Vector3.Distance(hit2.point, endPoint) / TotalDistance;
                        retro = 1 - (ray1 + ray2);
                        ray.incomingDistance = Vector3.Distance(hit2.point, endPoint);
                        // Thickness is the full ray length minus the distance to the entry point
                        // and the distance from the exit point to the far end.
                        ray.thickness = ray.totalDistance - ray.incomingDistance - ray.outgoingDistance;
                        if(ray.thickness > greatestThickness)
                        {
                            greatestThickness = ray.thickness;
                        }
                        Debug.DrawLine(endPoint, hit2.point, Color.blue, 0.25f);
                    }
                    else
                    {
                        //left the collider before the end of the range
                        ray1 = 1;
                        retro = 1;
                        ray2 = 0;
                    }
                }
                else
                {
                    Debug.DrawLine(transform.position, endPoint, Color.white, 0.25f);
                    //hit nothing, do nothing
                }
                savedRays[i, j] = ray;

                // Red holds retro for now and is overwritten later, green is the entry distance,
                // blue is the exit distance from the far end, both as fractions of the ray length,
                // and alpha marks a hit.
                generatedTexture.SetPixel(i, j, new Color(retro, ray2, ray1, alpha));
            }
            // Yielding after each column spreads the casts over frames, one column per frame.
            yield return null;
        }

        for (int i = 0; i < Size; i++)
        {
            for (int j = 0; j < Size; j++)
            {
                Color c = generatedTexture.GetPixel(i, j);
                // Missed rays keep thickness 0, and the guard avoids dividing by zero when no ray
                // passed through the collider.
                float normalizedThickness = greatestThickness > 0 ? savedRays[i, j].thickness / greatestThickness : 0;
                generatedTexture.SetPixel(i, j, new Color(normalizedThickness, c.g, c.b, c.a));
            }
        }
        generatedTexture.Apply();
        byte[] bytes = generatedTexture.EncodeToPNG();
        Debug.Log("Writing File");
        // FilePath is appended to the data folder path as it stands, with no separator added.
        File.WriteAllBytes(Application.dataPath + FilePath, bytes);
        Destroy(generatedTexture);
    }
}
