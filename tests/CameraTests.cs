using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CameraTests
{
    [Fact]
    public void EclipseCamStaresAtItsTargetAndClipsAtItsCentre()
    {
        EclipseCam eclipse = Scenes.Eclipse();

        Assert.Equal(0, Vector3.Distance(new Vector3(0, -0.6f, 0.8f), eclipse.transform.forward), 4);
        Assert.Equal(10, eclipse.GetComponent<Camera>().farClipPlane, 4);
    }
}
