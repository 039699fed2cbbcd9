/*
 * Checks level layout rules on a loaded Game scene. It covers how PlatformConfig orders or
 * shuffles sections before packing, how Packer places blocks compared with Packer2, what
 * GenerateSection builds, and how an agent's level and fill bar respond. Pack writes
 * sortTypeOrSeed on the shared config before each PackSections call: negative values choose a
 * sort, and positive values a seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LevelRulesTests
{
    /// <summary>
    /// The section list Pack uses when given none. 022 appears three times, and every copy is
    /// packed as its own block (12 in all).
    /// </summary>
    static readonly string[] Sections = { "010", "014", "019", "021", "022", "022", "022", "059", "027", "036", "024", "055" };
    static PlatformConfig Config => Harness.Level.platformConfig;

    static List<Packer.Block> Pack(int sortOrSeed, params string[] sections)
    {
        Config.sortTypeOrSeed = sortOrSeed;
        Config.PackSections(sections.Length > 0 ? sections : Sections, out var blocks);
        return blocks;
    }

    static string Order(int sortOrSeed) => string.Join(",", Pack(sortOrSeed).Select(b => b.csvName));

    [Fact]
    public void EachSortTypeOrdersTheBlocksByItsKeyDescendingAndUnlistedSectionsAreLeftOut()
    {
        Harness.Load("Game");
        // Sort keys for types 1 to 4, passed as -1 to -4: height, width, longer side, area.
        var keys = new Func<Packer.Block, int>[] { b => b.height, b => b.width, b => Math.Max(b.width, b.height), b => b.width * b.height };
        for (int type = 1; type <= 4; type++)
        {
            var order = Pack(-type).Select(keys[type - 1]).ToList();
            Assert.Equal(Sections.Length, order.Count);
            Assert.Equal(order.OrderByDescending(k => k), order);
        }
        // Section 999 is not in the list and is dropped. 014 comes before 010 under the height
        // sort.
        Assert.Equal(new[] { "014", "010" }, Pack(-1, "010", "999", "014").Select(b => b.csvName));
    }

    [Fact]
    public void SeedsShuffleReproduciblyAndZeroPicksARandomSeed()
    {
        Harness.Load("Game");
        var sorted = Order(-3);
        Assert.Equal(Order(5), Order(5));
        Assert.NotEqual(Order(5), Order(6));
        // At least one of seeds 1 to 3 must give an order different from the longer-side sort.
        Assert.Contains(new[] { 1, 2, 3 }, seed => Order(seed) != sorted);
        // Seed 0 is replaced by a seed written back to the config; the check passes if any of
        // three calls leaves a nonzero value.
        Assert.Contains(new[] { 1, 2, 3 }, _ => { Pack(0); return Config.sortTypeOrSeed != 0; });
    }

    [Fact]
    public void PackerGrowsRightOrDownAsCommentedAndPacker2PlacesTheSame()
    {
        Harness.Load("Game");
        var packer = Harness.Find<Packer>("PlatformConfig");
        List<Packer.Block> Blocks(params int[] sizes) =>
            Enumerable.Range(0, sizes.Length / 2).Select(i => new Packer.Block { width = sizes[2 * i], height = sizes[2 * i + 1] }).ToList();
        var right = Blocks(4, 4, 2, 2);
        // For 4x4 then 2x2, the second block goes to the right at (4, 0), giving a 6x4 area.
        Assert.Equal(new Vector2Int(6, 4), packer.Fit(right));
        Assert.Equal((4f, 0f), (right[1].position.pos_x, right[1].position.pos_z));
        var down = Blocks(4, 2, 2, 2);
        // For 4x2 then 2x2, the second block goes below at (0, 2), giving a 4x4 area.
        Assert.Equal(new Vector2Int(4, 4), packer.Fit(down));
        Assert.Equal((0f, 2f), (down[1].position.pos_x, down[1].position.pos_z));

        // Two hand-made sets, plus the real section sizes under sort -1. Packer and Packer2 must
        // agree on the total size and on every position, and no two placed blocks may overlap.
        foreach (var blocks in new[] { Blocks(4, 4, 4, 2, 2, 1, 2, 1), Blocks(6, 6, 6, 2, 2, 2, 4, 4, 6, 2), Blocks(Pack(-1).SelectMany(b => new[] { b.width, b.height }).ToArray()) })
        {
            var blocks2 = blocks.Select(b => new Packer2.Block { width = b.width, height = b.height }).ToList();
            Assert.Equal(packer.Fit(blocks), Harness.Find<Packer2>("PlatformConfig").Fit(blocks2));
            Assert.Equal(blocks.Select(b => (b.position.pos_x, b.position.pos_z)), blocks2.Select(b => (b.position.pos_x, b.position.pos_z)));
            // Two rectangles overlap when, on both x and z, each one starts before the other ends.
            Assert.DoesNotContain(blocks, a => blocks.Any(b => a != b && a.position.pos_x < b.position.pos_x + b.width && b.position.pos_x < a.position.pos_x + a.width
                && a.position.pos_z < b.position.pos_z + b.height && b.position.pos_z < a.position.pos_z + a.height));
        }
    }

    [Fact]
    public void TilesBuildGridsStaticsAndHolesAndUnknownSectionsFallBack()
    {
        Harness.Load("Game");
        var level = Harness.Level;
        // GenerateSection is private, so reflection calls it with a section name and 0 for both
        // position arguments.
        var generate = typeof(LevelGenerator).GetMethod("GenerateSection", BindingFlags.NonPublic | BindingFlags.Instance);
        void Section(string name)
        {
            // The level is destroyed first so the counts cover only the new section.
            level.DestroyLevel();
            generate.Invoke(level, new object[] { name, 0f, 0f });
        }
        int Static() => level.GetComponentsInChildren<Obstacle>().Count(o => o.rb.isKinematic);
        int Small(float scale) => level.objects.Count(o => Mathf.Approximately(o.transform.localScale.x, scale));
        Section("024");
        Assert.Equal((7, 2), (level.objects.Count, Small(0.5f)));
        Section("019");
        Assert.Equal((15, 8), (level.objects.Count, Small(1 / 3f)));
        // The kinematic count from 019 is the baseline; 036 must have exactly one more.
        int statics = Static();
        Section("036");
        Assert.Equal((6, statics + 1), (level.objects.Count, Static()));
        Section("059");
        PlayerLoop.Step();
        Assert.Equal(0, Static());
        Assert.Equal((5, 1), (level.objects.Count, level.holes.Count));
        Assert.True(level.holes[0].CompareTag("Hole"));
        // The hole's trigger child is scaled to (2.62, 1.3, 1.3).
        Assert.Equal(new Vector3(2.62f, 1.3f, 1.3f), level.holes[0].GetComponentInChildren<HoleTrigger>().transform.localScale);
        // The unknown section 070 still produces objects instead of leaving the level empty.
        level.GenerateLevel(new[] { "070" }, 0, 0);
        Assert.NotEmpty(level.objects);
    }

    [Fact]
    public void BarCarriesTheRestOverAndSizeDownAtLevelZeroDoesNothing()
    {
        Harness.Load("Game");
        var agent = Harness.Player;
        var rb = agent.GetComponent<Rigidbody>();
        agent.SizeDown();
        // At level 0, SizeDown leaves level 0, scale 0.5 and mass 10 as they were.
        Assert.Equal((0, 0.5f, 10f), (agent.playerLevel, agent.transform.localScale.x, rb.mass));
        agent.UpdateLevelUpFill(4);
        // Adding 4 reaches level 1 with 0.2 of the bar filled. Adding 9 more reaches level 2, and
        // the carried rest fills 5/8.
        Assert.Equal((1, 0.2f), (agent.playerLevel, agent.objectFillImage.fillAmount));
        agent.UpdateLevelUpFill(9);
        Assert.Equal((2, 5 / 8f), (agent.playerLevel, agent.objectFillImage.fillAmount));
    }
}
