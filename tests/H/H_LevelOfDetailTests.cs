using UnityEngine;
using Xunit;

// H8 without a saved level: Init reports a first run and changes nothing; each LowerLod sets the
// quality and runs Lod() on the objects whose level has been reached.
public class H_LevelOfDetailTests : H_Base
{
    [Fact]
    public void LowerLodSwapsShadersFromTheirLevelOn()
    {
        QualitySettings.SetQualityLevel(-1);
        Assert.True(LodManager.Init());
        Assert.Equal(-1, QualitySettings.level);

        GameObject hoop = Scene.Inactive("Hoop", null);
        hoop.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Reflective"));
        ShaderLod lod = hoop.AddComponent<ShaderLod>();
        lod.myLodLevel = LodLevel.Lod_2;
        lod.myShader = Shader.Find("Diffuse");
        hoop.SetActive(true);
        Material material = hoop.GetComponent<Renderer>().sharedMaterial;

        LodManager.LowerLod();
        Assert.Equal(1, QualitySettings.level);
        Assert.Equal("Reflective", material.shader.name);
        LodManager.LowerLod();
        Assert.Equal("Diffuse", material.shader.name);
    }
}
