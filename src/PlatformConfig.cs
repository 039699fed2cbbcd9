/*
 * Supplies section footprints and platform looks to LevelGenerator. Awake first may store a remote
 * section order, then reads the section list text into a name-to-size map; PackSections turns
 * requested names into Packer blocks, orders them largest first by the criterion sortTypeOrSeed
 * selects, optionally reshuffles them with that seed, and returns the overall size from
 * Packer.Fit. SetPlatformStyle recolours sky, walls and floor.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlatformConfig : MonoBehaviour
{
    public Packer packer;
    public TextAsset sectionList;
    public Material floorMaterial;
    public Material wallMaterial;
    public Material[] materials;
    public PlatformStyle[] platformStyles;
    [Serializable]
    public class PlatformStyle
    {
        public Color sky;
        public Color wall;
        public Texture texture;
    }

    private System.Random rng;
    /// <summary>
    /// Negative values pick a sort criterion (−1 height, −2 width, −3 max side, −4 area); zero or
    /// above sorts by max side and then shuffles with this as the seed.
    /// </summary>
    public int sortTypeOrSeed = -1;
    private List<Color> themeColors;
    private readonly Dictionary<string, Vector2Int> sectionSizeList = new Dictionary<string, Vector2Int>();

    private void Awake()
    {
        SortSections();
        ParseSectionSizeList();
    }

    public Vector2Int PackSections(string[] csvList, out List<Packer.Block> blocks)
    {
        blocks = new List<Packer.Block>();
        int n = csvList.Length;
        bool sortAuto = sortTypeOrSeed < 0;
        for (int i = 0; i < n; i++)
        {
            string csvName = csvList[i];
            // Names missing from the size list are dropped; a name given twice yields two blocks.
            if (sectionSizeList.TryGetValue(csvName, out var d))
            {
                blocks.Add(new Packer.Block()
                {
                    width = d.x,
                    height = d.y,
                    csvName = csvName
                });
            }
        }

        DescendingQuickSort(blocks, 0, blocks.Count - 1);

        if (!sortAuto)
        {
            // A seed of 0 is replaced once by a random one and stored, so later calls reuse it.
            sortTypeOrSeed = sortTypeOrSeed == 0 ? UnityEngine.Random.Range(0, 9999) : sortTypeOrSeed;
            Shuffle(blocks);
        }

        return packer.Fit(blocks);
    }

    private void ParseSectionSizeList()
    {
        // Each line reads name;width,height. Dictionary.Add throws on a repeated name.
        string[] sections = sectionList.text.TrimSplit('\n');

        foreach (string section in sections)
        {
            string[] sectionVariables = section.TrimSplit(';');

            string[] sizeVariables = sectionVariables[1].TrimSplit(',');

            sectionSizeList.Add(sectionVariables[0], new Vector2Int(sizeVariables[0].ToInt("no additional info"), sizeVariables[1].ToInt("no additional info")));
        }
    }

    private void DescendingQuickSort(List<Packer.Block> list, int low, int high)
    {
        if (low >= high) return;

        int p = Partition(list, low, high);

        DescendingQuickSort(list, low, p - 1);
        DescendingQuickSort(list, p + 1, high);
    }

    private int Partition(List<Packer.Block> list, int low, int high)
    {
        // Lomuto partition: elements not smaller than the pivot move left, which yields descending
        // order.
        var pivot = list[high];
        var i = low - 1;

        for (int j = low; j < high; j++)
        {
            if (!SortParamComparison(list[j], pivot))
            {
                i++;

                var temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        var temp1 = list[i + 1];
        list[i + 1] = list[high];
        list[high] = temp1;

        return i + 1;
    }

    public void Shuffle(List<Packer.Block> list)
    {
        // A fresh generator on each call makes the same seed give the same order.
        rng = new System.Random(sortTypeOrSeed);
        var n = list.Count;
        // Index 0 is never picked and the loop stops at n = 2, so the first, largest block stays
        // first and lists of two or fewer are unchanged.
        while (n > 2)
        {
            n--;
            var k = rng.Next(1, n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    private bool SortParamComparison(Packer.Block listed, Packer.Block pivot)
    {
        switch (sortTypeOrSeed)
        {
            case -1: // height only
                return listed.height < pivot.height;

            case -2: // width only
                return listed.width < pivot.width;

            case -3: // max dimensions
                return Mathf.Max(listed.width, listed.height) < Mathf.Max(pivot.width, pivot.height);

            case -4: // area
                return listed.height * listed.width < pivot.height * pivot.width;

            // Codes below −4 and every seed value sort by max side.
            default: // max dimensions
                return Mathf.Max(listed.width, listed.height) < Mathf.Max(pivot.width, pivot.height);
        }
    }

    private void SortSections()
    {
        // Versions are compared as integers built from their digits with dots removed, e.g.
        // "1.2.3" becomes 123.
        string remote_ver = FirebaseRemoteConfig.GetValue("app_version").StringValue.Replace(".", string.Empty);
        string modify_ver = FirebaseRemoteConfig.GetValue("modify_version").StringValue.Replace(".", string.Empty);
        string app_ver = Application.version.Replace(".", string.Empty);

        int currentDigit;
        int remote_int = 0;
        int modify_int = 0;
        int app_int = 0;
        for (int i = 0; i < remote_ver.Length; i++)
        {
            currentDigit = remote_ver.Substring(i, 1).ToInt("last version");
            remote_int += currentDigit * (10).ToPowerOf(remote_ver.Length - 1 - i);
        }
        for (int i = 0; i < modify_ver.Length; i++)
        {
            currentDigit = modify_ver.Substring(i, 1).ToInt("modify version");
            modify_int += currentDigit * (10).ToPowerOf(modify_ver.Length - 1 - i);
        }
        for (int i = 0; i < app_ver.Length; i++)
        {
            currentDigit = app_ver.Substring(i, 1).ToInt("actual version");
            app_int += currentDigit * (10).ToPowerOf(app_ver.Length - 1 - i);
        }

        // The remote section order is stored when the remote app version matches this build or the
        // modify version is not above it; any exception is ignored.
        if (remote_int == app_int || modify_int <= app_int)
        {
            try
            {
                SaveLoadManager.setSectionOrder(FirebaseRemoteConfig.GetValue("sections").StringValue);
            }
            catch { }
        }
    }

    /// <summary>
    /// The wall and floor materials are shared, so every object using them changes.
    /// </summary>
    public void SetPlatformStyle(int index = 0)
    {
        GameManager.instance.cameraController.mainCam.backgroundColor = platformStyles[index].sky;
        wallMaterial.color = platformStyles[index].wall;
        floorMaterial.mainTexture = platformStyles[index].texture;
    }
}
