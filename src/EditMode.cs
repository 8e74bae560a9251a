/*
 * Runs RandomNoise from the Inspector without play mode. Ticking generate makes the next editor
 * Update run it once and clear the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditMode : ModTool.Interface.ModBehaviour {
    [SerializeField]
    RandomNoise rn;

    [SerializeField]
    bool generate;

    private void Update()
    {
        if (generate)
        {
            if(rn == null)
            {
                rn = GetComponent<RandomNoise>();
            }
            rn.Run();
            generate = false;
        }
    }

    private void OnEnable()
    {
        rn = GetComponent<RandomNoise>();
    }


}
