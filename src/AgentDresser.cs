/*
 * Swaps an agent's visible shell, collider and texture to another entry in a list of agent types,
 * stepping forward or back and wrapping at both ends. The caller keeps the chosen index and passes
 * it by ref, so the new value is written back to it.
 */
using UnityEngine;

public class AgentDresser : MonoBehaviour
{
    public AgentType[] agentTypes;

    public void SwitchAgentType(int change, MeshFilter shellMesh, MeshCollider shellCollider, GameObject shellExtra, Material material, ref int chosenAgentTypeNo)
    {
        chosenAgentTypeNo += change;
        // Adding Length before the modulo keeps the index non-negative for negative steps. With 4
        // types, 0 + -1 = -1, and (-1 + 4) % 4 = 3. Steps from -Length upward land in range.
        chosenAgentTypeNo = (chosenAgentTypeNo + agentTypes.Length) % agentTypes.Length;
        shellMesh.mesh = agentTypes[chosenAgentTypeNo].shellMesh;
        shellCollider.sharedMesh = agentTypes[chosenAgentTypeNo].shellMesh;
        material.mainTexture = agentTypes[chosenAgentTypeNo].texture;
        // A type with no extra mesh hides the extra object. Otherwise the extra object is shown
        // and gets that mesh for both rendering and collision.
        bool isExtraShell = (agentTypes[chosenAgentTypeNo].shellExtraMesh != null);
        shellExtra.SetActive(isExtraShell);
        if (isExtraShell)
        {
            shellExtra.GetComponent<MeshFilter>().mesh = agentTypes[chosenAgentTypeNo].shellExtraMesh;
            shellExtra.GetComponent<MeshCollider>().sharedMesh = agentTypes[chosenAgentTypeNo].shellExtraMesh;
        }
    }
}

[System.Serializable]
public class AgentType
{
    public Mesh shellMesh;
    public Mesh shellExtraMesh;
    public Texture texture;
    public string requirement;
}
