/*
 * Drives a level-editing screen that builds levels from numbered section CSVs and tunes test
 * settings. Each section input is checked against a local Resources asset or downloaded from
 * sectionServer. FirebaseText turns the section names with their repetition counts, sortTypeOrSeed
 * and the enlargement value into a "sections|sortTypeOrSeed|enlargement" string shown in
 * generatedConfigInput. OnClickGenerateButton parses that string back, has levelGenerator build
 * the level, redraws a colored 2D preview and, when the text was typed rather than produced by the
 * UI, rebuilds the section inputs to match. A second pipe-separated string from ConfigText saves
 * camera, light, border, agent and level-up settings through SaveLoadManager.
 * OnClickApplySavedConfigButton replays that string by writing each field and calling its change
 * handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildManager : MonoBehaviour {
    public GameObject seedInputObject, csvPreviewPrefab, platformEditorPopup, adminMenuPopup;
    public Text enlargementText, appVersionText;
    public RectTransform previewParentRect;
    public Transform dirLight, border;
    public InputField generatedConfigInput, randSeedInput, cameraDistInput, cameraAngleInput, ligthXInput, ligthYInput, borderHeightInput, initSpeedInput,
        initSizeInput, rotationLimitInput, noOfLevelUpsInput;
    public LevelGenerator levelGenerator;
    public List<InputField> csvInputs;
    public List<Text> agentSizeTexts;
    public CustomButton[] distButtons, platformStyleButtons;
    public Color[] previewColors;
    /// <summary>
    /// Static, so it outlives any one instance. It maps a section number to downloaded CSV text and
    /// is filled only for sections with no local Resources asset. Start replaces it with an empty
    /// dictionary.
    /// </summary>
    public static Dictionary<string, string> serverCSVs;
    /// <summary>
    /// sortTypeOrSeed encodes the distribution choice: a positive value is the seed from
    /// randSeedInput, 0 is option 0 with no seed, and a negative value -k means distribution button
    /// k was chosen.
    /// </summary>
    public int enlargement, sortTypeOrSeed, selectedPlatformIndex;
    public int botCount;
    /// <summary>
    /// Section files are requested as this base followed by "_" + number + ".csv".
    /// </summary>
    public string sectionServer = "http://203.0.113.10/colortrouble/sections/";

    void Start() {
        // -1 marks distribution button 1 as selected at start, so the first
        // OnSelectDistributionMethod call restores that button.
        sortTypeOrSeed = -1;
        selectedPlatformIndex = 0;
        appVersionText.text = Application.version;
        serverCSVs = new Dictionary<string, string>();
        // When getAdminRights does not return 55, the whole parent panel is destroyed and the
        // banner call below is skipped.
        if(SaveLoadManager.getAdminRights() != 55) {
            Destroy(transform.parent.gameObject);
            return;
        }
        AdManager.instance.HideBanner();
    }

    public void OnClickResetButton() {
        // Reactivates the first agent controller. The agent-size and level-up handlers below make
        // the same call after they change settings.
        levelGenerator.agentControllers[0].SetActive(true);
    }

    public void OnClickGenerateButton() {
        // The text must split into at least three parts, because indexes 1 and 2 are read
        // directly. For example, "3,3,7|-2|10" gives sections {3,3,7}, sortTypeOrSeed -2 and
        // enlargement 10.
        string[] configStr = generatedConfigInput.text.TrimSplit('|');

        string[] csvList = configStr[0].TrimSplit(',');
        levelGenerator.platformConfig.sortTypeOrSeed = configStr[1].ToInt();
        enlargement = configStr[2].ToInt();
        levelGenerator.GenerateLevel(csvList, enlargement, botCount);
        // Old preview tiles are destroyed before new ones are drawn. Unity defers Destroy to the
        // end of the frame, so both sets exist briefly.
        foreach (Transform child in previewParentRect)
            Destroy(child.gameObject);
        GeneratePlatformPreview();
        // The section inputs are rebuilt only when the text differs from what the current UI would
        // produce, i.e. it was typed or pasted in.
        if(generatedConfigInput.text != FirebaseText())
            ApplyConfigStringToUi(csvList);
    }

    /// <summary>
    /// Resets the list to one empty section input, then writes each run of consecutive equal names
    /// as one input plus a repetition count. For example, {3,3,7,3} becomes "3"×2, "7"×1 and "3"×1.
    /// Each OnInputChangeSectionNo call targets the current last input, and the coroutine appends a
    /// fresh blank input before its first yield, so csvInputs[csvNo] exists on the next pass.
    /// </summary>
    void ApplyConfigStringToUi(string[] csvList) {
        InputField firstInputField = csvInputs[0];
        firstInputField.text = string.Empty;
        // GetComponentsInChildren returns the component on the object itself first, so index 0 is
        // the section field and index 1 is its child repetition field.
        firstInputField.GetComponentsInChildren<InputField>()[1].text = string.Empty;
        for(int i = 1; i < csvInputs.Count; i++) {
            Destroy(csvInputs[i].gameObject);
        }

        csvInputs.Clear();
        csvInputs.Add(firstInputField);

        int totalLength = csvList.Length;
        int csvNo = 0;
        for(int c = 0; c < totalLength; c++) {
            csvInputs[csvNo].text = csvList[c];
            int repCount = 1;
            // Advances c over the rest of a run of identical names, counting them in repCount.
            while(true) {
                if(c >= totalLength - 1) break;
                if(csvList[c] == csvList[c + 1]) {
                    c++;
                    repCount++;
                }
                else break;
            }
            csvInputs[csvNo].GetComponentsInChildren<InputField>()[1].text = repCount.ToString();
            OnInputChangeSectionNo(csvInputs[csvNo]);
            csvNo++;
        }

        enlargementText.text = enlargement.ToString();

        // A seed or 0 selects button 0; a negative value -k selects button k, so -2 selects button
        // 2.
        int optionIndex = levelGenerator.platformConfig.sortTypeOrSeed > -1 ? 0 : -levelGenerator.platformConfig.sortTypeOrSeed;
        distButtons[optionIndex].Invoke();
        // Only a positive value is shown as a seed; 0 and sort types leave the field empty.
        randSeedInput.text = levelGenerator.platformConfig.sortTypeOrSeed > 0 ? levelGenerator.platformConfig.sortTypeOrSeed.ToString() : string.Empty;
        // For option 0, this re-reads the seed field so that sortTypeOrSeed ends up holding the
        // seed.
        if(optionIndex == 0)
            OnInputChangeRandSeed(randSeedInput);
    }

    /// <summary>
    /// Draws one tile per block, scaled so that mainStage.size spans 770 UI units. With size 100, a
    /// block 10 wide becomes 10/100f*770 = 77 units. Each new csvName takes the next shuffled
    /// color; names that appear again reuse their color, and colors cycle by modulo when there are
    /// more names than colors.
    /// </summary>
    void GeneratePlatformPreview() {
        Dictionary<string, Color> colorDict = new Dictionary<string, Color>();

        // The palette is shuffled in place, so section colors differ between generations.
        Shuffle(previewColors);
        int i = 0;
        foreach(var cell in levelGenerator.blocks) {
            RectTransform previewRect = Instantiate(csvPreviewPrefab, previewParentRect).GetComponent<RectTransform>();
            previewRect.anchoredPosition = new Vector2(cell.position.pos_x / levelGenerator.mainStage.size * 770f, cell.position.pos_z / levelGenerator.mainStage.size * 770f);
            previewRect.sizeDelta = new Vector2(cell.width / (float)levelGenerator.mainStage.size * 770f, cell.height / (float)levelGenerator.mainStage.size * 770f);
            previewRect.GetComponentInChildren<Text>().text = cell.csvName;
            Color newColor;
            if(colorDict.TryGetValue(cell.csvName, out newColor))
                previewRect.GetComponent<Image>().color = newColor;
            else {
                previewRect.GetComponent<Image>().color = previewColors[i % previewColors.Length];
                colorDict.Add(cell.csvName, previewColors[i % previewColors.Length]);
                i++;
            }
        }
    }

    /// <summary>
    /// Restores the previously selected button: the one whose index equals -sortTypeOrSeed, or
    /// button 0 when a positive seed is set. Its sprites are swapped back, it is re-enabled, its
    /// image is reset and its children are raised by shift. The newly chosen button has its sprites
    /// swapped and is disabled.
    /// </summary>
    public void OnSelectDistributionMethod(int method) {
        for(int i = 0; i < distButtons.Length; i++) {
            if(sortTypeOrSeed == -i || (i == 0 && sortTypeOrSeed > 0)) {
                Sprite tempSprite = distButtons[i].pressedSprite;
                distButtons[i].pressedSprite = distButtons[i].regularSprite;
                distButtons[i].regularSprite = tempSprite;
                distButtons[i].interactable = true;
                distButtons[i].GetComponent<Image>().sprite = distButtons[i].regularSprite;
                foreach(Transform child in distButtons[i].transform)
                    child.localPosition += Vector3.up * distButtons[i].shift;
            }
            else if(method == i) {
                Sprite tempSprite = distButtons[i].pressedSprite;
                distButtons[i].pressedSprite = distButtons[i].regularSprite;
                distButtons[i].regularSprite = tempSprite;
                distButtons[i].interactable = false;
            }
        }

        seedInputObject.SetActive(method == 0);
        // Choosing option 0 stores 0, dropping any typed seed until OnInputChangeRandSeed runs
        // again.
        sortTypeOrSeed = -method;
        ShowFirebaseText();
    }

    public void OnClickLevelUpButton() {
        levelGenerator.agentControllers[0].SizeUp();
    }

    public void OnClickLevelDownButton() {
        levelGenerator.agentControllers[0].SizeDown();
    }

    public void OnClickArrowButton(int value) {
        // Keeps enlargement within 0..50. A step that would leave the range is ignored rather than
        // clamped: at 49, +2 does nothing.
        if(enlargement + value < 0 || enlargement + value > 50) return;

        enlargement += value;
        enlargementText.text = enlargement.ToString();
        ShowFirebaseText();
    }

    public void OnInputChangeSectionNo(InputField input) {
        // The by-name form of StartCoroutine passes the input as the coroutine's single argument.
        StartCoroutine("CorInputChangeSectionNo", input);

   }

    /// <summary>
    /// An emptied input is removed unless it is the trailing slot; the remaining inputs are then
    /// laid out in two rows. Index i sits in column i/2 at x = i/2*295+95 and at y = -70 or -190,
    /// so i=3 lands at (390, -190). Names are reset to 1-based positions.
    /// </summary>
    public IEnumerator CorInputChangeSectionNo(InputField input) {
        string csvNo = input.text;
        if(string.IsNullOrEmpty(csvNo)) {
            if(input == csvInputs[csvInputs.Count - 1]) yield break;
            csvInputs.Remove(input);
            Destroy(input.gameObject);
            for(int i = 0; i < csvInputs.Count; i++) {
                csvInputs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i / 2 * 295f + 95f, -70 - 120 * (i%2));
                csvInputs[i].name = (i + 1).ToString();
            }
        }
        else {
            string filePath = sectionServer + "_" + csvNo + ".csv";
            // Filling the last slot appends a new blank one, so a trailing empty input always
            // remains. The container grows to (no/2+1)*295 wide and is anchored at -width, but no
            // further right than -903. With no=4 the width is 885, so x stays at -903; with no=6
            // it is 1180 and x becomes -1180.
            if (input == csvInputs[csvInputs.Count - 1]) {
                InputField newCsvInput = Instantiate(csvInputs[0].gameObject, csvInputs[0].transform.parent).GetComponent<InputField>();
                int no = csvInputs.Count;
                newCsvInput.name = (no + 1).ToString();
                csvInputs.Add(newCsvInput);
                newCsvInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(no / 2 * 295f + 95f, -70 - 120 * (no % 2));
                newCsvInput.text = string.Empty;
                newCsvInput.GetComponentsInChildren<InputField>()[1].text = string.Empty;
                RectTransform parentRect = newCsvInput.transform.parent.GetComponent<RectTransform>();
                parentRect.sizeDelta = new Vector2((no / 2 + 1) * 295, 250);
                parentRect.anchoredPosition = new Vector2(parentRect.sizeDelta.x < 903 ? -903 : -parentRect.sizeDelta.x, parentRect.anchoredPosition.y);
            }

            // The download is awaited even when a local asset exists, because the local lookup
            // happens only after the yield.
            WWW csvWWW = new WWW(filePath);
            // "..." shows while the request is pending; it is later replaced by the number or by
            // "err".
            input.text = "...";
            yield return csvWWW;
            TextAsset localCSV = Resources.Load("Sections/_" + csvNo, typeof(TextAsset)) as TextAsset;
            // A section is accepted when a local asset exists or the downloaded text contains the
            // literal "v3;;;". Otherwise the input shows "err", which FirebaseText skips.
            if(localCSV == null && !csvWWW.text.Contains("v3;;;")) {
                input.text = "err";
            }
            else {
                input.text = csvNo;
                if (localCSV == null) {
                    // Removing the key first lets a re-entered section replace its cached text
                    // instead of throwing on a duplicate Add.
                    if (serverCSVs.ContainsKey(input.text)) serverCSVs.Remove(input.text);
                    serverCSVs.Add(input.text, csvWWW.text);
                }
                InputField repCountInput = input.GetComponentsInChildren<InputField>()[1];
                // A section that was accepted with no repetition count defaults to 1.
                if (string.IsNullOrEmpty(repCountInput.text)) repCountInput.text = "1";
            }
            csvWWW.Dispose();
        }
        ShowFirebaseText();
    }

    public void OnInputChangeSectionRepetition() {
        ShowFirebaseText();
    }

    public void OnInputChangeRandSeed(InputField input) {
        // An empty field stores 0, meaning option 0 with no seed.
        sortTypeOrSeed = string.IsNullOrEmpty(input.text) ? 0 : input.text.ToInt();
        ShowFirebaseText();
    }

    public void OnInputChangeNoOfBots(InputField input) {
        // Empty text or a minus sign resets to 8 bots. Text that does not parse leaves botCount
        // unchanged.
        if(string.IsNullOrEmpty(input.text) || input.text.Contains("-")) {
            input.text = string.Empty;
            botCount = 8;
        }
        else {
            int value;
            if(int.TryParse(input.text, out value))
                botCount = value;
        }
    }

    public void OnInputChangeCameraAngle(InputField input) {
        if(string.IsNullOrEmpty(input.text)) {
            input.text = string.Empty;
            // The default angle is 50. Parsed values are reduced modulo 180, so 200 becomes 20; C#
            // keeps the sign, so -200 becomes -20.
            GameManager.instance.cameraController.SetInitialLocation(50);
        }
        else {
            int value;
            if(int.TryParse(input.text, out value))
                GameManager.instance.cameraController.SetInitialLocation(value % 180);
        }
    }

    public void OnInputChangeCameraDistance(InputField input) {
        // Empty, "0" or negative input resets the distance to 20. A parsed value is applied and
        // the camera is then placed with the argumentless SetInitialLocation.
        if(string.IsNullOrEmpty(input.text) || input.text == "0" || input.text.Contains("-")) {
            input.text = string.Empty;
            GameManager.instance.cameraController.cameraDistance = 20;
        }
        else {
            int value;
            if(int.TryParse(input.text, out value)) {
                GameManager.instance.cameraController.cameraDistance = value;
                GameManager.instance.cameraController.SetInitialLocation();
            }
        }
    }

    public void OnInputChangePlayerSpeed(InputField input) {
        if(string.IsNullOrEmpty(input.text) || input.text == "0" || input.text.Contains("-")) {
            input.text = string.Empty;
            // Speed is entered in hundredths: 30 gives 0.3, which equals this default.
            GameManager.instance.testManager.playerSpeed = 0.3f; 
        }
        else {
            int value;
            if(int.TryParse(input.text, out value))
                GameManager.instance.testManager.playerSpeed = value / 100f;
        }
    }

    public void OnInputChangeLightRotationX(InputField input) {
        if(string.IsNullOrEmpty(input.text)) {
            // An empty field restores pitch 50 while keeping the current yaw; roll is always set
            // to 0.
            dirLight.localRotation = Quaternion.Euler(50, dirLight.localRotation.eulerAngles.y, 0);
        }
        else {
            int value;
            if(int.TryParse(input.text, out value))
                dirLight.localRotation = Quaternion.Euler(value, dirLight.localRotation.eulerAngles.y, 0);
        }
    }

    public void OnInputChangeLightRotationY(InputField input) {
        if(string.IsNullOrEmpty(input.text)) {
            // An empty field restores yaw 135 while keeping the current pitch.
            dirLight.localRotation = Quaternion.Euler(dirLight.localRotation.eulerAngles.x, 135, 0);
        }
        else {
            int value;
            if(int.TryParse(input.text, out value))
                dirLight.localRotation = Quaternion.Euler(dirLight.localRotation.eulerAngles.x, value, 0);
        }
    }

    public void OnInputChangeRotationalLimit(InputField input) {
        if(string.IsNullOrEmpty(input.text) || input.text == "0" || input.text.Contains("-")) {
            input.text = string.Empty;
            // The limit is entered in tenths: 40 gives 4, which equals this default.
            GameManager.instance.testManager.rotationLimit = 4; 
        }
        else {
            int value;
            if(int.TryParse(input.text, out value))
                GameManager.instance.testManager.rotationLimit = value / 10f;
        }
    }

    public void OnInputChangeInitialAgentSize(InputField input) {
        if(string.IsNullOrEmpty(input.text) || input.text == "0" || input.text.Contains("-")) {
            input.text = string.Empty;
            // Size is entered in hundredths: 50 gives 0.5, this default. Text that does not parse
            // changes nothing and skips the reactivation.
            GameManager.instance.testManager.initialAgentSize = 0.5f;
            levelGenerator.agentControllers[0].SetActive(true);
        }
        else {
            int value;
            if(int.TryParse(input.text, out value)) {
                GameManager.instance.testManager.initialAgentSize = value / 100f;
                levelGenerator.agentControllers[0].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Keeps agentSizeTexts and GameManager.levelUpConfig the same length, trimming both from the
    /// end or growing both to count. Growing from 1 to 3 adds rows named "1" and "2", labeled "2 ▶
    /// 3" and "3 ▶ 4", at x 270 and 450 in a 540-wide container. Each new row gets mass 1 and
    /// expansion 1. Empty, "0", negative or unparsable text yields one level.
    /// </summary>
    public void OnInputChangeNoOfAgentLevels(InputField input) {
        int count = 1;
        if(string.IsNullOrEmpty(input.text) || input.text == "0" || input.text.Contains("-")) input.text = string.Empty;
        else if(!int.TryParse(input.text, out count)) {
            count = 1;
            input.text = string.Empty;
        }
        Text firstText = agentSizeTexts[0];
        for(int i = agentSizeTexts.Count - 1; i > count - 1; i--) {
            Destroy(agentSizeTexts[i].gameObject);
            agentSizeTexts.RemoveAt(i);
            GameManager.instance.levelUpConfig.RemoveAt(i);
        }
        RectTransform containerRect = firstText.transform.parent.GetComponent<RectTransform>();
        for(int i = agentSizeTexts.Count; i < count; i++) {
            Text newText = Instantiate(firstText.gameObject, containerRect).GetComponent<Text>();
            newText.GetComponentsInChildren<InputField>()[0].text = string.Empty;
            newText.GetComponentsInChildren<InputField>()[1].text = string.Empty;
            agentSizeTexts.Add(newText);
            GameManager.instance.levelUpConfig.Add(new GameManager.LevelUpConfig { mass = 1, expansion = 1});
            newText.text = (i + 1) + " ▶ " + (i + 2);
            // The 0-based name is what OnInputChangeMassNeeded and OnInputChangeExpansion parse to
            // index levelUpConfig.
            newText.name = i.ToString();
            newText.GetComponent<RectTransform>().anchoredPosition = new Vector2(90 + i * 180, -35);
            containerRect.sizeDelta = new Vector2(180 * count, 250);
        }
        levelGenerator.agentControllers[0].SetActive(true);
    }

    public void OnInputChangeMassNeeded(InputField input) {
        // The row index is read from the parent row's name. Invalid text is rewritten as "1" and
        // stored as mass 1.
        int agentNo = input.transform.parent.name.ToInt();
        int value = 1;
        if(string.IsNullOrEmpty(input.text) || input.text == "0" || input.text.Contains("-")) input.text = "1";
        else if(!int.TryParse(input.text, out value)) {
            value = 1;
            input.text = "1";
        }
        GameManager.instance.levelUpConfig[agentNo].mass = value;
        levelGenerator.agentControllers[0].SetActive(true);
    }

    public void OnInputChangeExpansion(InputField input) {
        // Uses the same row-name indexing and "1" fallback as the mass handler, but writes
        // expansion.
        int agentNo = input.transform.parent.name.ToInt();
        int value = 1;
        if(string.IsNullOrEmpty(input.text) || input.text == "0" || input.text.Contains("-")) input.text = "1";
        else if(!int.TryParse(input.text, out value)) {
            value = 1;
            input.text = "1";
        }
        GameManager.instance.levelUpConfig[agentNo].expansion = value;
        levelGenerator.agentControllers[0].SetActive(true);
    }

    public void OnInputChangeBorderHeight(InputField input) {
        // An empty or unparsable field uses height 16; 0 hides the border entirely, and any other
        // value scales it on Y.
        int value = 16;
        if(string.IsNullOrEmpty(input.text) || input.text.Contains("-")) input.text = string.Empty;
        else if(!int.TryParse(input.text, out value)) {
            value = 16;
            input.text = string.Empty;
        }

        if(value == 0)
            border.gameObject.SetActive(false);
        else {
            border.gameObject.SetActive(true);
            border.SetLocalScaleY(value);
        }
    }

    public void OnClickSaveConfigButton() {
        SaveLoadManager.setCustomConfig(ConfigText());
    }

    public void OnClickApplySavedConfigButton() {
        // The saved string must have nine pipe-separated parts, in the order ConfigText writes
        // them. The level count is applied before the mass and expansion values so that the rows
        // exist. For example, "5,2;8,3" creates two rows with mass 5 and expansion 2, then mass 8
        // and expansion 3.
        string conf = SaveLoadManager.getCustomConfig();
        string[] confArr = conf.TrimSplit('|');

        cameraDistInput.text = confArr[0];
        OnInputChangeCameraDistance(cameraDistInput);
        cameraAngleInput.text = confArr[1];
        OnInputChangeCameraAngle(cameraAngleInput);
        ligthXInput.text = confArr[2];
        OnInputChangeLightRotationX(ligthXInput);
        ligthYInput.text = confArr[3];
        OnInputChangeLightRotationY(ligthYInput);
        borderHeightInput.text = confArr[4];
        OnInputChangeBorderHeight(borderHeightInput);
        initSpeedInput.text = confArr[5];
        OnInputChangePlayerSpeed(initSpeedInput);
        initSizeInput.text = confArr[6];
        OnInputChangeInitialAgentSize(initSizeInput);
        rotationLimitInput.text = confArr[7];
        OnInputChangeRotationalLimit(rotationLimitInput);
        string[] levels = confArr[8].TrimSplit(';');
        noOfLevelUpsInput.text = levels.Length.ToString();
        OnInputChangeNoOfAgentLevels(noOfLevelUpsInput);
        for(int i = 0; i < levels.Length; i++) {
            string[] pair = levels[i].TrimSplit(',');
            agentSizeTexts[i].GetComponentsInChildren<InputField>()[0].text = pair[0];
            OnInputChangeMassNeeded(agentSizeTexts[i].GetComponentsInChildren<InputField>()[0]);
            agentSizeTexts[i].GetComponentsInChildren<InputField>()[1].text = pair[1];
            OnInputChangeExpansion(agentSizeTexts[i].GetComponentsInChildren<InputField>()[1]);
        }
    }

    public void OnClickPlatformEditorButton() {
        platformEditorPopup.SetActive(!platformEditorPopup.activeSelf);
    }

    public void OnClickAdminMenuButton() {
        adminMenuPopup.SetActive(!adminMenuPopup.activeSelf);
    }

    /// <summary>
    /// Uses the same sprite-swap pattern as OnSelectDistributionMethod, keyed on
    /// selectedPlatformIndex, then hands the new index to platformConfig.
    /// </summary>
    public void OnSelectPlatformStyle(int method) {
        for(int i = 0; i < platformStyleButtons.Length; i++) {
            var button = platformStyleButtons[i];
            if(selectedPlatformIndex == i) {
                Sprite tempSprite = button.pressedSprite;
                button.pressedSprite = button.regularSprite;
                button.regularSprite = tempSprite;
                
                button.interactable = true;
                button.GetComponent<Image>().sprite = button.regularSprite;
                foreach(Transform child in button.transform)
                    child.localPosition += Vector3.up * button.shift;
            }
            else if(method == i) {
                Sprite tempSprite = button.pressedSprite;
                button.pressedSprite = button.regularSprite;
                button.regularSprite = tempSprite;
                button.interactable = false;
            }
        }

        selectedPlatformIndex = method;
        levelGenerator.platformConfig.SetPlatformStyle(selectedPlatformIndex);
    }

    public void ShowFirebaseText() {
        generatedConfigInput.text = FirebaseText();
    }

    /// <summary>
    /// Joins eight raw field texts with "|", then appends one "mass,expansion;" pair per level row,
    /// e.g. "20|50|50|135|16|30|50|40|1,1;5,2".
    /// </summary>
    string ConfigText() {
        string outStr = string.Empty;
        outStr += cameraDistInput.text + "|" + cameraAngleInput.text + "|" + ligthXInput.text + "|" + ligthYInput.text + "|"
            + borderHeightInput.text + "|" + initSpeedInput.text + "|" + initSizeInput.text + "|" + rotationLimitInput.text + "|";

        foreach(var text in agentSizeTexts) {
            outStr += text.GetComponentsInChildren<InputField>()[0].text + ",";
            outStr += text.GetComponentsInChildren<InputField>()[1].text + ";";
        }

        // Drops the final character, which is the ';' after the last row.
        outStr = outStr.Substring(0, outStr.Length - 1);
        Debug.Log(outStr);
        return outStr;

    }

    /// <summary>
    /// Repeats each section name by its repetition count and skips empty and "err" inputs. "3"×2
    /// plus "7"×1 with option 1 and enlargement 10 gives "3,3,7|-1|10". With no sections the result
    /// is empty and carries no suffix.
    /// </summary>
    public string FirebaseText() {
        string outStr = string.Empty;
        foreach(var input in csvInputs) {
            if(string.IsNullOrEmpty(input.text) || input.text == "err") continue;
            var repCount = input.transform.GetComponentsInChildren<InputField>()[1].text.ToInt();
            for(int i = 0; i < repCount; i++)
                outStr += input.text + ",";
        }
        if(!string.IsNullOrEmpty(outStr)) {
            outStr = outStr.Substring(0, outStr.Length - 1);
            // The enlargement is taken from its label text rather than from the enlargement field.
            outStr += "|" + sortTypeOrSeed + "|" + enlargementText.text;
        }
        return outStr;
    }

    public void TestInterstitial() {
        AdManager.instance.ShowTestInterstitial();
    }

    public void TestRewarded() {
        AdManager.instance.showRewarded();
    }

    /// <summary>
    /// Fisher–Yates shuffle in place: each position from the end swaps with a random index at or
    /// below it. A new time-seeded System.Random is created per call.
    /// </summary>
    public void Shuffle(Color[] list) {
        System.Random r = new System.Random();
        int n = list.Length;
        while(n > 1) {
            n--;
            int k = r.Next(n + 1);
            Color temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
    }
}
