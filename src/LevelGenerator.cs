/*
 * Builds a level from named CSV sections. PlatformConfig packs each section's footprint as a
 * rectangle, PackAndSpreadRectangles maps that layout onto a disc and sizes the platform,
 * GenerateSection creates one prefab per cell or sub-cell into objects or holes, and
 * GenerateAgents rebuilds the bots beside the player and drops every agent on a random floor spot.
 * blocks is shared between packing and generation, and mainStage.size set here is also read by bot
 * steering and spawn placement. DestroyLevel runs first so a regeneration starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public GameObject[] objectPrefabs;
    public List<AgentController> agentControllers;
    public PlatformWrapper mainStage;
    public GameObject botPrefab;
    public PlatformConfig platformConfig;
    public List<GameObject> objects;
    public List<GameObject> holes;
    [HideInInspector] public List<Packer.Block> blocks;

    #region ObjectPlacement

    private bool[,] occupancyMap;
    private int gridLength;
    private string sectionNumber;
    const int MARGIN = 12;

    #endregion ObjectPlacement

    [Serializable]
    public class PlatformWrapper
    {
        public GameObject platform;
        public int size;
        public int shape;
    }

    private void Start()
    {
        // Repeated names such as "022" give one placed section per mention.
        GenerateLevel(new string[] { "010", "014", "019", "021", "022", "022", "022", "059", "027", "036", "024", "055" }, 2, 8);
    }

    /// <summary>
    /// A Rectangle Bin Packing algorithm is used in order to position the sections efficiently
    /// The resulting size of the platform will be determined by rectangles 
    /// </summary>
    public void PackAndSpreadRectangles(string[] csvList, int enlargement)
    {
        var result = platformConfig.PackSections(csvList, out blocks);
        // Platform side comes from the packed area's diagonal: a 30 × 40 pack gives 50,
        // enlargement 2 makes 52 and MARGIN makes the stage 64.
        var bounds = Mathf.CeilToInt(result.magnitude) + enlargement;
        var halfDimensions = new Vector2(result.x / 2f, result.y / 2f);
        DeterminePlatformShapeAndSize(bounds + MARGIN);
        foreach (var block in blocks)
        {
            // Block centre relative to the centre of the packed area.
            var relativePosition = new Vector2(block.position.pos_x + block.width * 0.5f, block.position.pos_z + block.height * 0.5f) - halfDimensions;
            // Outward push of half the block size that grows with distance from the centre, so
            // outer blocks spread further.
            var direction = new Vector2(block.width * 0.5f * Mathf.Sign(relativePosition.x), block.height * 0.5f * Mathf.Sign(relativePosition.y)) * relativePosition.magnitude / bounds;

            // Normalised by the half extents, so the packed area spans about −1..1 on each axis.
            relativePosition.x = (relativePosition.x + direction.x) / (halfDimensions.x);
            relativePosition.y = (relativePosition.y + direction.y) / (halfDimensions.y);
            // Square-to-disc mapping: a corner (1, 1) lands near (0.707, 0.707), on the unit
            // circle; it is scaled by bounds/2, then half the block size is taken off to turn the
            // centre into the block's corner.
            var stretchingFactor = new Vector2(relativePosition.x * Mathf.Sqrt(1 - relativePosition.y * relativePosition.y / 2), relativePosition.y * Mathf.Sqrt(1 - relativePosition.x * relativePosition.x / 2)) * bounds * 0.5f - block.width * 0.5f * Vector2.right - block.height * 0.5f * Vector2.up;
            // The outward push is taken back out after mapping; x also gets a further 1-unit
            // shift.
            block.position.pos_x = (stretchingFactor.x - direction.x) + 1f;
            block.position.pos_z = (stretchingFactor.y - direction.y);
        }
    }

    public void GenerateLevel(string[] csvList, int enlargement, int botCount = 4)
    {
        DestroyLevel();
        PackAndSpreadRectangles(csvList, enlargement);
        foreach (var block in blocks)
        {
            // Blocks named "agent" take part in packing but get no section.
            if (block.csvName != "agent") GenerateSection(block.csvName, block.position.pos_x, block.position.pos_z);
        }
        platformConfig.SetPlatformStyle();
        GenerateAgents(botCount);
    }

    /// <summary>
    /// Determines the size of the platform
    /// </summary>
    private void DeterminePlatformShapeAndSize(int approxSize = 160)
    {
        // The platform is scaled to size on x and z with a thickness of 0.2; shape is always set
        // to 1.
        mainStage.size = approxSize;

        mainStage.platform.transform.localScale = mainStage.size * Vector3.right + mainStage.size * Vector3.forward + 0.2f * Vector3.up;
        mainStage.shape = 1;
    }

    /// <summary>
    /// Adds AI agents to the platform
    /// </summary>
    private void GenerateAgents(int count = 4)
    {
        // Element 0 is the player and is kept; other agents are destroyed through their parent
        // object, walking backwards.
        var playerAgent = agentControllers[0];
        for (int i = agentControllers.Count - 1; i > 0; i--)
        {
            Destroy(agentControllers[i].transform.parent.gameObject);
        }
        agentControllers.Clear();
        agentControllers.Add(playerAgent);
        for (int i = 0; i < count; i++)
        {
            AgentController agent = Instantiate(botPrefab, transform.parent).GetComponentInChildren<AgentController>();
            agent.name = (i + 1).ToString();
            // Each bot gets its own material from the agent shader with render queue 1998, shared
            // by all its renderers, so texture changes stay per bot.
            agent.material = new Material(GameManager.instance.agentShader) { renderQueue = 1998 };
            var meshRenderers = agent.GetComponentsInChildren<MeshRenderer>(true);
            foreach (var meshRenderer in meshRenderers)
            {
                meshRenderer.material = agent.material;
            }

            GameManager.instance.agentDresser.SwitchAgentType(
                UnityEngine.Random.Range(0, GameManager.instance.agentDresser.agentTypes.Length),
                agent.shellMesh,
                agent.shellCollider,
                agent.shellExtra,
                agent.material,
                ref agent.chosenAgentTypeNo
            );
            agentControllers.Add(agent);
        }

        LocateAgents();
    }

    /// <summary>
    /// Teleports agents to semi-random locations
    /// </summary>
    private void LocateAgents()
    {
        // Candidates are drawn inside a disc of a third of the stage size: x first, then z within
        // that x's chord.
        float containerRadius = mainStage.size / 3f;
        foreach (var agent in agentControllers)
        {
            bool flag = false;
            Vector3 position = Vector3.zero;
            while (!flag)
            {
                float x = UnityEngine.Random.Range(-containerRadius, containerRadius);
                float remainder = Mathf.Sqrt(containerRadius * containerRadius - x * x);
                float z = UnityEngine.Random.Range(-remainder, remainder);
                position = new Vector3(x, 0, z);

                // Accepted only when a ray from 10 units up first hits a Floor-tagged collider;
                // the search repeats until such a spot is found.
                if (Physics.Raycast(new Ray(position + Vector3.up * 10, Vector3.down), out RaycastHit hit) && hit.collider.gameObject.CompareTag("Floor")) flag = true;
            }
            agent.transform.parent.localPosition = position;
        }
    }

    private void GenerateSection(string csvName, float gridX, float gridZ)
    {
        string[,] table = TabularizeSection(csvName);

        // table is [row, column]: x walks rows and y columns, both from 1 so the first row and
        // column are skipped; row maps to world x and column to world z.
        int Length = table.GetLength(1);
        int Width = table.GetLength(0);
        for (int y = 1; y < Length; y++)
        {
            for (int x = 1; x < Width; x++)
            {
                if (!string.IsNullOrEmpty(table[x, y].Trim()))
                {
                    // Cell fields split on '|': 0 shape letter, 1 colour index (−1 skips the
                    // cell), 2–4 scale, 5 yaw in degrees, 6–8 displacement in tenths, 9 object
                    // type, 10 sub-grid string.
                    string[] tile = table[x, y].TrimSplit('|');
                    if (tile[0] == string.Empty || tile[1] == "-1") continue;

                    int objectType = tile[9].ToInt("objectType of L: " + y + " C: " + x + " in CSV: " + sectionNumber);

                    // Grid side from the sub-grid string length; the 0.1 keeps a perfect square
                    // such as 9 from rounding down to 2. Lengths below 4 give a single object.
                    int gridLength = (int)Mathf.Sqrt(tile[10].Length + 0.1f);
                    int shapeIndex = getShapeIndex(tile[0]);
                    int color = tile[1].ToInt("colorIndex of L: " + y + " C: " + x + " in CSV: " + sectionNumber);
                    Vector3 scale = Vector3.one;
                    scale.x = tile[2].ToInt("scale.x of L: " + y + " C: " + x + " in CSV: " + sectionNumber);
                    scale.y = tile[3].ToInt("scale.y of L: " + y + " C: " + x + " in CSV: " + sectionNumber);
                    scale.z = tile[4].ToInt("scale.z of L: " + y + " C: " + x + " in CSV: " + sectionNumber);

                    // Non-uniform scale swaps prefab 0 (letter A or any unknown letter) for prefab
                    // 13.
                    if (!Mathf.Approximately(scale.x, scale.y) || !Mathf.Approximately(scale.x, scale.z))
                    {
                        if (shapeIndex == 0) shapeIndex = 13;
                    }
                    int rotation = tile[5].ToInt("no additional info");
                    Vector3 displacement = Vector3.zero;
                    // Fields are remapped: 6 drives z, 7 y and negated 8 x; e.g. 15 in field 6
                    // moves the object 1.5 units along z.
                    displacement.z = tile[6].ToInt("displacement.x of L: " + y + " C: " + x + " in CSV: " + sectionNumber) / 10f;
                    displacement.y = tile[7].ToInt("displacement.y of L: " + y + " C: " + x + " in CSV: " + sectionNumber) / 10f;
                    displacement.x = -tile[8].ToInt("displacement.z of L: " + y + " C: " + x + " in CSV: " + sectionNumber) / 10f;

                    //single
                    if (gridLength < 2)
                    {
                        Vector3 position = new Vector3(x + gridX, 0, y + gridZ) + displacement;

                        var obj = Instantiate(objectPrefabs[shapeIndex], position, Quaternion.Euler(0, rotation, 0), transform);
                        obj.name = "-1";
                        // Type 1 is a hole and skips material, scale and mass; type 2 is made
                        // kinematic; any other type is a normal object.
                        switch (objectType)
                        {
                            case 1:
                                obj.GetComponent<Hole>().SetAppearance(scale, rotation);

                                holes.Add(obj);
                                continue;

                            case 2:
                                obj.GetComponent<Rigidbody>().isKinematic = true;
                                objects.Add(obj);
                                break;

                            default:
                                objects.Add(obj);
                                break;
                        }

                        obj.GetComponent<MeshRenderer>().material = platformConfig.materials[color];
                        obj.transform.localScale = scale;
                        // Mass grows with the squared scale length: (1,1,1) gives ×3, (2,1,1) ×6.
                        obj.GetComponent<Rigidbody>().mass *= scale.sqrMagnitude;
                    }
                    else
                    {
                        // Each character is one sub-cell's colour index in row-major order, with
                        // '4' left empty.
                        string gridObjects = tile[10];

                        // Each sub-object gets 1/n of the cell's scale.
                        scale.x /= gridLength;
                        scale.y /= gridLength;
                        scale.z /= gridLength;

                        float range = (gridLength - 1) / 2f;
                        for (int i = 0; i < gridObjects.Length; i++)
                        {
                            string bit = tile[10].Substring(i, 1);
                            if (bit == "4") continue; //void
                            color = bit.ToInt("colorIndex of L: " + y + " C: " + x + " in CSV: " + sectionNumber);
                            // Sub-cells sit at (index − range)/n around the cell; for n = 3, range
                            // is 1 and offsets are −1/3, 0, 1/3, with i % n along x and i / n
                            // along z.
                            Vector3 position = new Vector3((x + gridX) + ((i % gridLength) - range) / gridLength, 0, (y + gridZ) + ((i / gridLength) - range) / gridLength) + displacement;

                            var obj = Instantiate(objectPrefabs[shapeIndex], position, Quaternion.Euler(0, rotation, 0), transform);
                            obj.name = "-1";

                            // Only holes are told apart here; every other type becomes an ordinary
                            // object.
                            if (objectType == 1)
                            {
                                obj.GetComponent<Hole>().SetAppearance(scale, rotation);

                                holes.Add(obj);
                                continue;
                            }
                            else
                            {
                                objects.Add(obj);
                            }
                            obj.GetComponent<MeshRenderer>().material = platformConfig.materials[color];
                            obj.transform.localScale = scale;
                            obj.GetComponent<Rigidbody>().mass *= scale.sqrMagnitude;
                        }
                    }
                }
            }
        }
    }

    private string[,] TabularizeSection(string csvName)
    {
        // Rows split on newline and columns on ';'; the column count comes from the first row, so
        // every row needs at least that many fields.
        string[] table = GetSectionFromResources(csvName).TrimSplit('\n');
        int Width = table.Length;
        int Length = table[0].TrimSplit(';').Length;

        var data = new string[Width, Length];
        for (int i = 0; i < Width; i++)
        {
            var splittedLine = table[i].TrimSplit(';');

            for (int j = 0; j < Length; j++)
            {
                data[i, j] = splittedLine[j];
            }
        }
        return data;
    }

    private string GetSectionFromResources(string sectionNo)
    {
        TextAsset sectionText = Resources.Load("Sections/_" + sectionNo, typeof(TextAsset)) as TextAsset;
        // When getAdminRights returns 55 and BuildManager.serverCSVs has this name, that text is
        // used instead of the bundled asset.
        if (SaveLoadManager.getAdminRights() == 55 && BuildManager.serverCSVs.TryGetValue(sectionNo, out string csv)) return csv;
        // A missing asset is replaced by random sections "001" to "065" until one loads.
        while (sectionText == null)
        {
            string randomSection = UnityEngine.Random.Range(1, 66).ToString("000");
            sectionText = Resources.Load("Sections/_" + randomSection, typeof(TextAsset)) as TextAsset;

        }

        return sectionText.text;
    }

    /// <summary>
    /// Removes only generated objects and holes; agents are rebuilt in GenerateAgents.
    /// </summary>
    public void DestroyLevel()
    {
        foreach (var obj in objects)
        {
            Destroy(obj);
        }
        foreach (var obj in holes)
        {
            Destroy(obj);
        }
        objects.Clear();
        holes.Clear();
    }

    #region ShapeIndex

    /// <summary>
    /// Maps a shape letter to a prefab index; unknown letters fall back to 0, and 13 is reached
    /// only through the non-uniform-scale swap.
    /// </summary>
    private int getShapeIndex(string s)
    {
        switch (s)
        {
            case "A": return 0;
            case "K": return 1;
            case "C": return 2;
            case "D": return 3;
            case "G": return 4;
            case "H": return 5;
            case "P": return 6;
            case "Q": return 7;
            case "S": return 8;
            case "U": return 9;
            case "W": return 10;
            case "X": return 11;
            case "Z": return 12;
            case "E": return 14;
            default: return 0;
        }
    }

    #endregion ShapeIndex
}
