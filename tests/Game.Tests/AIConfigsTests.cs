/*
 * Drives the static computer-player profile store against an AIConfigs.txt file in a fresh
 * temporary data folder. Each test points the runtime's data path at its own directory before the
 * first read. It then adds, deletes and rereads profiles through the store, and checks what comes
 * back from the file.
 */
using GameBase;

namespace Game.Tests;

/// <summary>J28: computer-player profiles in AIConfigs.txt under the data folder.</summary>
public class AIConfigsTests
{
    [Fact]
    public void ReadAddSaveDeleteGet_RoundTripsThroughTheFile()
    {
        // A new directory holds no AIConfigs.txt, so the first read starts from an empty list and
        // the count is 0.
        var data = Directory.CreateTempSubdirectory("aicfgs-").FullName;
        UnityEngine.UnityRuntime.DataPath = data;
        AIConfigsDatasMgr.readAICfgs();
        Assert.Equal(0, AIConfigsDatasMgr.getAICfgsCount());

        var alice = new TAICfgs { name = "Alice", sx = TSex.sxMale, grade = 3, regionId = "0731" };
        var cloth = new TAvatarItem();
        cloth.clear();
        // The combined key is split into its parts, which is why the reread profile reports meshId
        // "cloth_1".
        TAvatarDefinitions.parseCombineAvatarKey("maleGeneric/cloth_1/mat0", ref cloth);
        cloth.type = "cloth";
        alice.avatar.setAvatarItemByCategory("cloth", cloth);
        Assert.Equal(0, AIConfigsDatasMgr.addAndModifyAICfgs(alice));
        Assert.Equal(1, AIConfigsDatasMgr.addAndModifyAICfgs(new TAICfgs { name = "Bob", regionId = "00" }));
        // The return value is the stored profile's index: 0 for the first add, 1 for the second,
        // and -1 when an empty name is refused.
        Assert.Equal(-1, AIConfigsDatasMgr.addAndModifyAICfgs(new TAICfgs { name = "" }));
        Assert.True(File.Exists(Path.Combine(data, "AIConfigs.txt")));

        // Rereading replaces the in-memory list with the file's content, so the following asserts
        // check what was saved.
        AIConfigsDatasMgr.readAICfgs();
        Assert.Equal(2, AIConfigsDatasMgr.getAICfgsCount());
        Assert.True(AIConfigsDatasMgr.getAICfgsByIdx(0, out var read));
        Assert.Equal(("Alice", TSex.sxMale, 3, "0731"), (read.name, read.sx, read.grade, read.regionId));
        Assert.Equal("cloth_1", read.avatar.getAvatarItemByCategory("cloth").meshId);

        // With two profiles, deleting index 0 shifts the remaining one down, so the next index is
        // 0.
        AIConfigsDatasMgr.deleteAICfgs(0, out int next);
        Assert.Equal(0, next);
        AIConfigsDatasMgr.readAICfgs();
        Assert.Equal(1, AIConfigsDatasMgr.getAICfgsCount());
        Assert.False(AIConfigsDatasMgr.getAICfgsByIdx(1, out _));
    }

    [Fact]
    public void Read_NamesDifferingInCaseOnly_AreOneProfile()
    {
        var data = Directory.CreateTempSubdirectory("aicfgs-").FullName;
        UnityEngine.UnityRuntime.DataPath = data;
        // Names that differ only in letter case collapse into one profile on read.
        File.WriteAllText(Path.Combine(data, "AIConfigs.txt"), "[{\"name\":\"Ann\"},{\"name\":\"ann\"}]");
        AIConfigsDatasMgr.readAICfgs();
        Assert.Equal(1, AIConfigsDatasMgr.getAICfgsCount());
        AIConfigsDatasMgr.deleteAICfgs(0, out _);
        Assert.False(AIConfigsDatasMgr.getAICfgsByIdx(0, out _));
    }
}
