/*
 * Keeps the list of completed quest ids in a local save and talks to a remote quest endpoint over
 * HTTP using coroutines. A rescue request is sent with a hash, and on success the server's reply
 * and the requested item code are stored under two keys. CheckRescueStatus polls with those keys
 * and sets canRecover when the reply is "1"; ClaimRescue then rebuilds the items and deletes both
 * keys. GetQuests fills pooled QuestItem entries from tab-separated rows. Every signed request
 * hashes its payload joined with SECRET_KEY through Md5Sum.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System.Collections;
using UnityEngine.UI;

public class QuestController : Savable
{
    /// <summary>
    /// Appended to the payload before hashing, so the hash depends on both the request text and
    /// this value.
    /// </summary>
    private const string SECRET_KEY = "YOUR_SECRET_KEY";

    /// <summary>
    /// Set only by CheckRescueStatusDB from the server reply; ClaimRescue does nothing while it is
    /// false and sets it back to false after claiming.
    /// </summary>
    private bool canRecover = false;

    private List<int> completedQuests = new List<int>();
    public string currentMission = string.Empty;
    public string currentMissionId = string.Empty;
    /// <summary>
    /// -1 means no mission floor, the same value ClearMission restores.
    /// </summary>
    public int currentMissionFloor = -1;
    private string questUrl = "http://www.rescue-server.example/roguerequest.php?";

    private void Awake()
    {
        // Same file as ScoreController's save path but with its own tag, so each controller keeps
        // a separate entry.
        mySavePath = "save.es?encrypt=true&password=savable&tag=quests";
        // Loading in Awake fills completedQuests before any later Start or UI call queries
        // IsQuestComplete.
        Load();
    }

  

    public override void Save()
    {
        base.Save();
        ES2.Save<int>(completedQuests, mySavePath);
    }

    protected override void Load()
    {
        base.Load();
        // With no save yet, the list stays empty, so IsQuestComplete returns false for every id.
        if (ES2.Exists(mySavePath))
        {
            completedQuests = ES2.LoadList<int>(mySavePath);
        }
    }

    public bool IsQuestComplete(int qid)
    {
        return completedQuests.Contains(qid);
    }

    public void CompleteQuest(int qid)
    {
        // Ids are not checked for duplicates; completing the same id twice stores it twice, and
        // Contains is still true.
        completedQuests.Add(qid);
        // Saving on each completion keeps progress even if no other save follows.
        Save();
    }
    
    public void SubmitQuest(string request, int level, string heroName, int heroLv)
    {
        StartCoroutine(SubmitQuestDB(request, level, heroName, heroLv));
    }

    IEnumerator SubmitQuestDB(string request, int level, string heroName, int heroLv)
    {

        // The hash covers the raw request before URL escaping, while the URL carries the escaped
        // form.
        string hash = Md5Sum(request + SECRET_KEY);

        // Everything is sent as query parameters. A null hero name becomes empty, and the device
        // id ties the request to this device.
        string post_url = questUrl + "method=post&request=" + WWW.EscapeURL(request) + "&hash=" + hash + "&l=" + level + "&hn=" + WWW.EscapeURL(heroName ?? string.Empty) + "&hl=" + heroLv + "&did=" + SystemInfo.deviceUniqueIdentifier;

        // Post the URL to the site and create a download object to get the result.
        WWW hs_post = new WWW(post_url);

        yield return hs_post; // Wait until the download is done

        // On error nothing is stored, so earlier rescue keys, if any, stay as they were.
        if (hs_post.error != null)
        {
            Debug.Log("rescuerequest failed " + hs_post.error);
            yield break;
        }

        // The response body is kept as the rescue id; CheckRescueStatus polls only when both keys
        // exist.
        ES2.Save<string>(hs_post.text, "my_rescue_id");
        ES2.Save<string>(request, "my_rescue_items");
    }


    public void CheckRescueStatus()
    {
        if (ES2.Exists("my_rescue_items") && ES2.Exists("my_rescue_id"))
        {
            // Started by name, so it can also be stopped by name.
            StartCoroutine("CheckRescueStatusDB");
        }
        else
        {
            GameController.instance.hud.myRescueText.text = "None";
        }
    }


    public void ConfirmCompleteMission()
    {
        // +1 gem for doing a quest
        GameController.instance.iapContent.AddGems(1);

        // CompleteMission only starts a coroutine, so ReturnToTown runs before the server has
        // replied.
        CompleteMission();
        GameController.instance.ReturnToTown();
    }

    public void ClaimRescue()
    {
        if (canRecover)
        {
            // Items are rebuilt from the stored request code, and both keys are deleted afterwards
            // so the same rescue cannot be claimed twice.
            GameController.instance.inventory.GenerateFromCode(ES2.Load<string>("my_rescue_items"));
            ES2.Delete("my_rescue_items");
            ES2.Delete("my_rescue_id");
            canRecover = false;
            GameController.instance.hud.ShowQuest(false);
        }
    }

    IEnumerator CheckRescueStatusDB()
    {
        // Same hash input as in SubmitQuestDB: the stored item code plus the key.
        string hash = Md5Sum(ES2.Load<string>("my_rescue_items") + SECRET_KEY);

        WWW hs_get = new WWW(questUrl + "method=check&id=" + ES2.Load<string>("my_rescue_id") + "&hash=" + hash + "&request=" + WWW.EscapeURL(ES2.Load<string>("my_rescue_items") ?? string.Empty));

        yield return hs_get; // Wait until the download is done

        // On a network error canRecover and the HUD text keep their previous values.
        if (hs_get.error != null)
        {
        }
        else
        {
            // Only the exact body "1" counts as rescued; any other text, trailing whitespace
            // included, means waiting.
            canRecover = hs_get.text == "1";
            if (canRecover)
            {
                GameController.instance.hud.myRescueText.text = "Rescued! - Recover items!";
            }
            else
            {
                GameController.instance.hud.myRescueText.text = "Waiting to be rescued..";
            }
        }
    }

    public void GetQuests()
    {
        CheckRescueStatus();
        GameController.instance.hud.ShowQuest(true);
        // The rescue status is checked either way, but the list is fetched only when no mission is
        // active.
        if (currentMission == string.Empty)
        {
            StartCoroutine("GetAllQuest");
        }
        else
        {
            GameController.instance.hud.AddToLog("You are already on a mission!");
        }
    }


    public void CompleteMission()
    {
        StartCoroutine("CompleteMissionDB");
    }


    IEnumerator CompleteMissionDB()
    {

        string hash = Md5Sum(currentMission + SECRET_KEY);

        string post_url = questUrl + "method=put&request=" + WWW.EscapeURL(currentMission) + "&hash=" + hash + "&qid=" + currentMissionId + "&did=" + SystemInfo.deviceUniqueIdentifier;

        // Post the URL to the site and create a download object to get the result.
        WWW hs_post = new WWW(post_url);
        yield return hs_post; // Wait until the download is done

        // Runs once the request has finished, whether or not it returned an error.
        ClearMission();
    }

    public void ClearMission()
    {
        currentMission = string.Empty;
        currentMissionId = string.Empty;
        currentMissionFloor = -1;
    }

    IEnumerator GetAllQuest()
    {
        WWW hs_get = new WWW(questUrl + "method=get&did=" + SystemInfo.deviceUniqueIdentifier);

        yield return hs_get; // Wait until the download is done

        if (hs_get.error != null) {
            
            // On error the panel is still shown, with any previous entries left in place.
            GameController.instance.hud.ShowQuest(true);
        }
        else
        {
            // One quest per non-empty line, with tab-separated fields in this order: id, mission,
            // floor, hero name, hero level, device id.
            string[] rows = hs_get.text.Split(new char[] { '\n' });       

            QuestItem[] items = GameController.instance.hud.QuestContainer.GetComponentsInChildren<QuestItem>();
            // Old entries go back to the same pool used for creation below, so the list is rebuilt
            // rather than appended to.
            foreach(QuestItem item in items)
            {
               FastPoolManager.GetPool(8991).FastDestroy(item.gameObject);
            }
          
            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i].Length > 0)
                {
                    string[] rdata = rows[i].Split("\t".ToCharArray());
                    string qid = rdata[0];
                    string mission = rdata[1];
                    string floor = rdata[2];
                    string heroName = rdata[3];
                    string heroLv = rdata[4];
                    string did = rdata[5];


                    // Flags quests posted from this device by comparing the stored device id with
                    // this one.
                    bool mine = did == SystemInfo.deviceUniqueIdentifier;

                    GameObject newItem = FastPoolManager.GetPool(8991).FastInstantiate();
                    newItem.GetComponent<QuestItem>().SetQuest(qid, mission, heroName, heroLv, floor, mine);
                    newItem.transform.SetParent(GameController.instance.hud.QuestContainer, false);
                    
                }
            }
            GameController.instance.hud.ShowQuest(true);
        }
    }

    public string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, for example 10 gives "a" padded to "0a";
            // 16 bytes give 32 characters, so the final PadLeft leaves them unchanged.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
