/*
 * Runs a chain of daily missions whose timing comes from an internet time server instead of the
 * device clock. Progress lives in PlayerPrefs: the current mission index, whether it is completed,
 * and the completion time as a binary DateTime string. Start and every pause or resume call
 * isAMissionAvailableToDoCheck. That check fetches server time on a background delegate, waits up
 * to two seconds, advances to the next mission once 24 hours have passed, or sets a countdown.
 * Update turns the resulting state into button text. Game code calls isMissionCompleted, which
 * checks the player's counters against the current mission and records completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;


public enum MissionType {
    KillPlayer,
    StayAlive,
    StayOnAir,
    BaseScore
}

[Serializable]
public class Mission {
    public MissionType type;
    public int         targetValue;
    public string      missionString;
}

public class MissionManager : MonoBehaviour {
    public List<Mission> missionList;

    public static MissionManager Instance;

    // The time server GetNistTime asks for the date.
    public static string timeServerUrl = "http://nist.time.gov/actualtime.cgi?lzbc=siqm9b";

    /// <summary>
    /// Index of the mission now offered or last done. It is -1 before any mission has been given.
    /// </summary>
    public int    lastMissionIndex;
    public string lastMissionCompletedTime;

    /// <summary>
    /// 1 means the mission at lastMissionIndex is done, or none has been given. 0 means it is still
    /// in progress.
    /// </summary>
    private int currentMissionCompleted;
    public bool isAMissionAvailableToDo;

    /// <summary>
    /// Seconds until the next mission unlocks. -1 means unknown, either because server time could
    /// not be read or because no countdown applies.
    /// </summary>
    public float remainingTimeForNextMission = -1;
    
    /// <summary>
    /// MaxValue means server time has never been read. setMissionCompleted stores this value as the
    /// completion time.
    /// </summary>
    DateTime lastReadServerDateTime = DateTime.MaxValue;
    

    /// <summary>
    /// Makes the no-internet branch in Update set the text and disable the button only once, until
    /// another branch enables it again.
    /// </summary>
    bool missionBtnInteractable = true;
    
    
    void Awake() {
        Instance = this;
    }

    void Start() {
        lastMissionIndex = PlayerPrefs.GetInt("lastMissionIndex", -1);
        // On first run the stored time is DateTime.MinValue and completed is 1. The first check
        // then sees far more than a day passed, moves the index from -1 to 0 and offers mission 0.
        lastMissionCompletedTime = PlayerPrefs.GetString("lastMissionCompletedTime", DateTime.MinValue.ToBinary().ToString());
        currentMissionCompleted = PlayerPrefs.GetInt("currentMissionCompleted", 1);

        // All missions are done: the last index is completed, so the button is hidden and no check
        // is made.
        if (currentMissionCompleted == 1 && lastMissionIndex + 1 == missionList.Count) {
            UIManager.instance.missionBtn.SetActive(false);
            this.isAMissionAvailableToDo = false;
            return;
        }
        this.isAMissionAvailableToDo = this.isAMissionAvailableToDoCheck();
        if (isAMissionAvailableToDo) {
            // An in-progress mission is shown at its own index. Otherwise the next index is shown.
            if (currentMissionCompleted == 0) {
                UIManager.instance.SetNewMissionPopUp(missionList[lastMissionIndex].missionString, lastMissionIndex);
            } else {
                UIManager.instance.SetNewMissionPopUp(missionList[lastMissionIndex + 1].missionString, lastMissionIndex + 1);
            }
        }
    }


    public void Update() {
        // A mission in progress shows a ready label. A known countdown shows the remaining time.
        // Any other state, such as no server time, disables the button.
        if (isAMissionAvailableToDo && currentMissionCompleted == 0) {
            UIManager.instance.missionBtnTimerTxt.text = "Mission";
            UIManager.instance.missionNewTimerTxt.text = "Come on!";
            UIManager.instance.missionBtn.GetComponent<Button>().interactable = true;
            this.missionBtnInteractable = true;
        } else if (isAMissionAvailableToDo == false && remainingTimeForNextMission != -1) {
            TimeSpan time = TimeSpan.FromSeconds(remainingTimeForNextMission);
            // Only Hours, Minutes and Seconds are shown. For example, 14400 seconds shows as
            // 04h:00m:00s.
            string timeTXT = String.Format("{0:D2}h:{1:D2}m:{2:D2}s",  
                                           time.Hours,   
                                           time.Minutes, 
                                           time.Seconds); 

            UIManager.instance.missionBtnTimerTxt.text = timeTXT;
            UIManager.instance.missionNewTimerTxt.text = timeTXT;
            remainingTimeForNextMission -= Time.deltaTime;
            if (remainingTimeForNextMission <= 0) {
                // The day is over: the time server is asked again, as on a resume.
                OnApplicationPause(false);
            }
            UIManager.instance.missionBtn.GetComponent<Button>().interactable = true;
            this.missionBtnInteractable = true;
        } else {
            if (missionBtnInteractable) {
                UIManager.instance.missionBtnTimerTxt.text = "NO INTERNET";
                UIManager.instance.missionBtn.GetComponent<Button>().interactable = false;
                this.missionBtnInteractable = false;
            }
        }
    }


    public int getLastMissionIndex() {
        return lastMissionIndex;
    }


    #region Internet Time

    bool isAMissionAvailableToDoCheck() {
        if (currentMissionCompleted == 1 && lastMissionIndex + 1 == missionList.Count) {
            remainingTimeForNextMission = -1;
            return false;
        }
        if (lastMissionCompletedTime == null || lastMissionCompletedTime.Length == 0) {
            return false;
        }
        // The stored string is the Int64 from DateTime.ToBinary, turned back into the same
        // DateTime.
        DateTime lastMissionCompletedDateTime = DateTime.FromBinary(Convert.ToInt64(lastMissionCompletedTime));
        
        DateTime serverDateTime = DateTime.MaxValue;

        bool isServerTimeRead = false;

         

        // GetNistTime runs on a delegate thread. If it throws, the wait still ends, and
        // serverDateTime keeps its MaxValue.
        IAsyncResult asyncResult = new Action(delegate {
            serverDateTime = MissionManager.GetNistTime();
        }).BeginInvoke(null, null);
        // This blocks the calling thread for up to 2000 ms. On timeout the countdown is set to
        // unknown.
        if (asyncResult.AsyncWaitHandle.WaitOne(2000)) {
            lastReadServerDateTime = serverDateTime;
            isServerTimeRead       = true;
        } else {
            isServerTimeRead = false;
            remainingTimeForNextMission = -1.0f;
        }

        // A fetch that failed leaves MaxValue, so a missing reading and a timeout are treated
        // alike.
        if (!isServerTimeRead || lastReadServerDateTime == DateTime.MaxValue) {
            remainingTimeForNextMission = -1;
            return false;
        }
        
        if (currentMissionCompleted == 0) {
            // there exist a incomplete mission
            return true;
        }

        TimeSpan t = serverDateTime.Subtract(lastMissionCompletedDateTime);

        // With completion at 10:00 and server time at 11:00 the next day, 25 hours have passed, so
        // the next mission unlocks.
        if (t.TotalSeconds >= 24 * 3600) {
            // one day is passed.
            if (lastMissionIndex + 1 >= missionList.Count) {
                Debug.Log(" $$$ No more mission left.");
                return false;
            } else {
                // The new index and the in-progress state are saved to PlayerPrefs as well as to
                // the fields, so a restart resumes the same mission.
                PlayerPrefs.SetInt("lastMissionIndex", lastMissionIndex + 1);
                ++lastMissionIndex;
                PlayerPrefs.SetInt("currentMissionCompleted", 0);
                currentMissionCompleted = 0;
                
                return true;
            }
        } else {
            // not yet !

            DateTime lastMissionCompletedTime = 
                DateTime.FromBinary(Convert.ToInt64(this.lastMissionCompletedTime));

            if (lastMissionCompletedTime.Equals(DateTime.MaxValue) || !isServerTimeRead) {
                remainingTimeForNextMission = -1;
            } else {
                // With completion at 10:00 and server time at 06:00 the next day, the countdown is
                // 4 hours, or 14400 seconds.
                remainingTimeForNextMission =(float) ((lastMissionCompletedTime.AddDays(1)) - serverDateTime).TotalSeconds;
            }
            return false;
            
        }
    }

    /// <summary>
    /// Returns DateTime.MaxValue when the response status is not OK. Network and parse errors are
    /// not caught here.
    /// </summary>
    public static DateTime GetNistTime() {
        DateTime dateTime = DateTime.MaxValue;

        HttpWebRequest request = (HttpWebRequest) WebRequest.Create(timeServerUrl);

        request.Method = "GET";
        request.Accept = "text/html, application/xhtml+xml, */*";
        request.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";
        request.ContentType = "application/x-www-form-urlencoded";
        request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

        using HttpWebResponse response = (HttpWebResponse) request.GetResponse();


        if (response.StatusCode == HttpStatusCode.OK) {
            using StreamReader stream = new StreamReader(response.GetResponseStream());
            string       html   = stream.ReadToEnd();
            // Takes the text inside the quotes that follow time= in the response. An empty match
            // makes Convert.ToInt64 throw.
            string       time   = Regex.Match(html, @"(?<=\btime="")[^""]*").Value;
            // The value is divided by 1000 to get milliseconds, so it is read as microseconds
            // since the Unix epoch.
            double       milliseconds
                                = Convert.ToInt64(time) / 1000.0;

            // The epoch DateTime has an unspecified kind, so ToLocalTime treats it as UTC and
            // converts it to device-local time.
            dateTime = new DateTime(1970, 1, 1).AddMilliseconds(milliseconds).ToLocalTime();
        }

        return dateTime;
    }

    #endregion

    /// <summary>
    /// Only a mission in progress is checked. After completion this returns false until a later
    /// check gives a new mission.
    /// </summary>
    public bool isMissionCompleted(Player myPlayer) {
        if (currentMissionCompleted == 0) {
            Debug.Log(" $$$ Current mission is not completed. Looking Mission : " + lastMissionIndex);
            Mission currentMission = missionList[lastMissionIndex];
            return isMissionCompletedCheck(currentMission, myPlayer);
        } else {
            Debug.Log(" $$$ DO NOT ENTER HERE");
            return false;
        }

    }

    /// <summary>
    /// Each mission type compares one player counter with targetValue using greater-or-equal. For
    /// example, KillPlayer with target 5 completes at 5 kills.
    /// </summary>
    bool isMissionCompletedCheck(Mission mission,  Player player) {
        Debug.Log(" $$$ Mission Content : " + mission.type +  "-" + mission.targetValue);
        if (mission.type== MissionType.KillPlayer) {
            int targetValue = mission.targetValue;
            if (player.mission_killedAiCount >= targetValue) {
                setMissionCompleted();
                return true;
            }
        }
        else if (mission.type== MissionType.StayAlive) {
            int targetValue = mission.targetValue;
            if (player.mission_total_lifeTime >= targetValue) {
                setMissionCompleted();
                return true;
            }
        }
        else if (mission.type == MissionType.StayOnAir) {
            int targetValue = mission.targetValue;
            if (player.mission_total_on_air_time >= targetValue) {
                setMissionCompleted();
                return true;
            }
        }
        else if (mission.type == MissionType.BaseScore) {
            int targetValue = mission.targetValue;
            if (player.mission_base_grid_count >= targetValue) {
                setMissionCompleted();
                return true;
            }
        }

        return false;
    }

    void setMissionCompleted() {
        // The completion time is the last server time read, not the device clock. The next day's
        // unlock is measured from it.
        this.lastMissionCompletedTime = this.lastReadServerDateTime.ToBinary().ToString();
        PlayerPrefs.SetString("lastMissionCompletedTime", this.lastMissionCompletedTime);
        currentMissionCompleted = 1;
        PlayerPrefs.SetInt("currentMissionCompleted", currentMissionCompleted);

        Debug.Log(" $$$ Mission is completed");
        // Update leaves the mission-ready state once this flag is false.
        this.isAMissionAvailableToDo = false;
    }


    /// <summary>
    /// Unity calls this on pause and on resume, and Update calls it when the countdown ends. Each
    /// call repeats the blocking server-time check.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (lastMissionIndex >= missionList.Count) {
            UIManager.instance.missionBtn.SetActive(false);
            return;
        }
        this.isAMissionAvailableToDo = this.isAMissionAvailableToDoCheck();

        if (isAMissionAvailableToDo) {
            if (currentMissionCompleted == 0) {
                UIManager.instance.SetNewMissionPopUp(missionList[lastMissionIndex].missionString, lastMissionIndex);
            } else {
                UIManager.instance.SetNewMissionPopUp(missionList[lastMissionIndex + 1].missionString, lastMissionIndex + 1);
            }
        }
    }
}
