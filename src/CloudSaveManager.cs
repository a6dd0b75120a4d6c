/*
 * Packs the local save file and user-input file into one byte array for cloud storage, and unpacks
 * such an array back into the two files, with an ASCII "UserInput:" marker between them. Platform
 * subclasses supply the request, upload and UI calls. Load progress is shared through three public
 * flags. ApplyRawData sets LoadSuccessful and LoadFinished, and RequestSaveMultipleTimes waits on
 * LoadFinished after each RequestSave and then sets CloudInitialized from the outcome.
 */
using System.Collections;
using UnityEngine;
using System.Text;

public abstract class ACloudSaveManager
{
    public bool LoadFinished;
    public bool LoadSuccessful;
    public bool CloudInitialized;

    public abstract void Initialize();
    public abstract void RequestSave();
    public abstract void UploadSave();
    public abstract void ShowCloudSaveUI();

    /// <summary>
    /// Lays out the save bytes, then the marker, then the user-input bytes. With 100 save bytes and
    /// 40 user-input bytes the array is 150 long, the marker starts at 100 and user input starts at
    /// 110. Returns null when any of the needed managers or files is missing.
    /// </summary>
    public byte[] GetRawData()
    {
        var mngr = LanreTec.ASISingleton<AppManager>.Instance.Save;
        if (LanreTec.ASISingleton<AppManager>.Instance == null || mngr == null || mngr.SaveFile == null || mngr.UserInputFile == null) return null;

        var saveBytes = mngr.SaveFile.LoadRawBytes();
        var userInputBytes = mngr.UserInputFile.LoadRawBytes();

        Debug.Log("saveBytes: " + System.Text.Encoding.ASCII.GetString(saveBytes));
        Debug.Log("userInputBytes: " + System.Text.Encoding.ASCII.GetString(userInputBytes));

        var splitBreakBytes = Encoding.ASCII.GetBytes("UserInput:");

        byte[] totalBytes = new byte[saveBytes.Length + userInputBytes.Length + splitBreakBytes.Length];
        Debug.Log("lens " + saveBytes.Length + " " + userInputBytes.Length + " " + splitBreakBytes.Length);
        Debug.Log("ret " + totalBytes.Length);

        saveBytes.CopyTo(totalBytes, 0);
        splitBreakBytes.CopyTo(totalBytes, saveBytes.Length);
        userInputBytes.CopyTo(totalBytes, saveBytes.Length + splitBreakBytes.Length);

        return totalBytes;
    }

    public void ApplyRawData(byte[] data)
    {
        if (LanreTec.ASISingleton<AppManager>.Instance != null
            && LanreTec.ASISingleton<AppManager>.Instance.Save != null
            && LanreTec.ASISingleton<AppManager>.Instance.Save.SaveFile != null)
        {
            var file = LanreTec.ASISingleton<AppManager>.Instance.Save.SaveFile;
            var userFile = LanreTec.ASISingleton<AppManager>.Instance.Save.UserInputFile;

            // Decodes the whole array as ASCII and splits it on the marker. The first piece is
            // written to the save file and the second to the user-input file, each followed by
            // Sync.
            var dataString = System.Text.Encoding.ASCII.GetString(data);
            Debug.Log("Appling this save:" + dataString);

            var splitString = dataString.Split("UserInput:");
            // If there is no marker, nothing is written, yet the load below is still reported as
            // successful.
            if (splitString.Length > 1)
            {
                var saveBytesString = splitString[0];
                var userInputBytesString = splitString[1];
                
                Debug.Log("Save: " + saveBytesString);
                Debug.Log("Save: " + saveBytesString.Length);
                Debug.Log("UserInput: " + userInputBytesString);
                Debug.Log("UserInput: " + userInputBytesString.Length);
                // Both parts must be non-empty before either file is overwritten.
                if (saveBytesString.Length > 0 && userInputBytesString.Length > 0)
                {
                    file.SaveRaw(Encoding.ASCII.GetBytes(saveBytesString), file.settings);
                    file.Sync();
                    userFile.SaveRaw(Encoding.ASCII.GetBytes(userInputBytesString), userFile.settings);
                    userFile.Sync();
                }
                else
                {
                    Debug.Log("There is an empty save on cloud");
                }
            }
            Debug.Log("Load finish");
            LoadSuccessful = true;
            Debug.Log("LoadSuccesfull: " + LoadSuccessful);

        }
        else
        {
            Debug.LogError("Something is wrong with save manager");
        }
        // Set on every path, including the failure branch, so a waiting RequestSaveMultipleTimes
        // always resumes.
        LoadFinished = true;
    }

    /// <summary>
    /// Makes up to five attempts. LoadFinished must be false on entry, or the first wait passes at
    /// once. LoadSuccessful is not reset between attempts.
    /// </summary>
    public IEnumerator RequestSaveMultipleTimes()
    {
        const int ATTEMPT_NUMBER = 5;
        for (int i = 0; i < ATTEMPT_NUMBER; i++)
        {
            Debug.Log("Requesting save... " + i +" time");
            RequestSave();
            Debug.Log("load success: " + LoadSuccessful);
            yield return new WaitUntil(() => LoadFinished);
            if (LoadSuccessful)
            {
                Debug.Log("Load success!");
                LoadFinished = true;
                CloudInitialized = true;
                yield break;
            }
            else
            {
                // Reset so that the next WaitUntil blocks until a new result arrives.
                LoadFinished = false;
            }
        }

        // Reached only after all five attempts have ended without success.
        CloudInitialized = false;
        Debug.Log("Cloud init went wrong, disabling cloud...");
    }
}

public class AndroidCloudSaveManager : ACloudSaveManager
{
    public override void Initialize()
    {
    }

    public override void RequestSave()
    {
    }

    public override void UploadSave()
    {
    }

    public override void ShowCloudSaveUI()
    {
    }
}

public class IOSCloudSaveManager : ACloudSaveManager
{
    public const string SAVE_NAME = "Railbound";

    public override void Initialize()
    {
    }

    public override void RequestSave()
    {
    }

    public override void ShowCloudSaveUI()
    {
    }

    public override void UploadSave()
    {
    }
}
