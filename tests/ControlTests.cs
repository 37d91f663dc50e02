using System.Linq;
using UnityEngine;
using Xunit;

public class ControlTests
{
    [Fact]
    public void MouseLookTurnsTheCameraBodyOrPlayerAndClampsThePitch()
    {
        SimpleSmoothMouseLook[] looks = Scenes.MouseLook();

        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Yaw 90 from the drag right, and the long drag up stopped at 90 degrees.
        foreach (SimpleSmoothMouseLook look in looks)
        {
            Near.Equal(Vector3.up, look.transform.forward);
            Near.Equal(-Vector3.right, look.transform.up);
        }
        // Under a body or a player the yaw is theirs, and the camera keeps only the pitch.
        Near.Equal(Vector3.right, looks[1].characterBody.transform.forward);
        Near.Equal(Vector3.right, looks[2].playerMachine.transform.forward);
        Near.Equal(-Vector3.forward, looks[1].transform.localRotation * Vector3.up);
        Near.Equal(-Vector3.forward, looks[2].transform.localRotation * Vector3.up);
    }

    [Fact]
    public void YawPitchRollChainCarriesEveryTurnToTheLeaf()
    {
        YPRController ypr = Scenes.Ypr();

        Near.Equal(Quaternion.Euler(30, 45, 10) * Vector3.forward, ypr.Roll.forward);
        Near.Equal(Quaternion.Euler(30, 45, 10) * Vector3.up, ypr.Roll.up);
    }

    [Fact]
    public void SwimmerSlidesAlongAWallAndStopsWhenFacingItHeadOn()
    {
        Swimming[] swimmers = Scenes.Swim();
        Vector3 angled = swimmers[0].transform.position, headOn = swimmers[1].transform.position;
        Scenes.Run(10);

        // Heading straight on it would have met the far wall at x 1.58; sliding took it on toward the corner.
        Assert.InRange(angled.x, 2.5f, 3);
        Assert.InRange(angled.z, 2.5f, 3);
        Assert.InRange(headOn.x, -3, -2.6f);
        // In the corner the averaged heading is blocked too, so both stay put.
        Near.Equal(angled, swimmers[0].transform.position, 1e-4f);
        Near.Equal(headOn, swimmers[1].transform.position, 1e-4f);
    }

    [Fact]
    public void SurrogatesSwapThemselvesForPrefabsSetOrLoadedByPath()
    {
        Transform level = Scenes.Surrogate();
        Transform[] copies = Scenes.Children(level);

        Assert.Empty(Object.FindObjectsOfType<PrefabSurrogate>());
        Assert.Equal(new[] { "Tree(Clone)", "Rock(Clone)" }, copies.Select(t => t.gameObject.name));
        Near.Equal(new Vector3(11, 0, 2), copies[0].position);
        Near.Equal(Quaternion.Euler(0, 45, 0) * Vector3.forward, copies[0].forward);
        Near.Equal(new Vector3(8, 1, -3), copies[1].position);
    }
}
