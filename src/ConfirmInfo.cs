using LitJson;

    [UnityEngine.SerializeField]
public class ConfirmInfo
{
    public int gameNum { get; set; }
    public int gameId { get; set; }
    public string gameName { get; set; }
    public string gameCondition { get; set; }
    public string gamePrompt { get; set; }
    public int gameState { get; set; }
    public void Init() {
        this.gameNum = -1;
        this.gameId = -1;
        this.gameName = string.Empty;
        this.gameCondition = string.Empty;
        this.gamePrompt = string.Empty;
        this.gameState = -1;
    }
}
public class ConfirmPrizeInfo
{
    public string prizeName;
    public string prizeDate;
    public string prizeState;
}
[UnityEngine.SerializeField]
public class ConfirmRankInfo
{
    public int rank { get; set; }
    public int score { get; set; }
    public string token { get; set; }
    public int customNum { get; set; }
    public string userName { get; set; }
    public string head { get; set; }

    public void Init()
    {
        this.rank = -1;
        this.score = -1;
        this.userName = string.Empty;
        this.head = string.Empty;
        this.customNum = -1;
    }
}
[UnityEngine.SerializeField]
public class ConfirmRecordInfo
{
    public int recordNum { get; set; }
    public string recordName { get; set; }
    public string recordDate { get; set; }
    public string recordScore { get; set; }
    public int miss { get; set; }
    public int perfect { get; set; }
    public string isPass { get; set; }

    public void Init() {
        this.recordNum = 0;
        this.recordName = string.Empty;
        this.recordDate = string.Empty;
        this.recordScore = string.Empty;
        this.miss = 0;
        this.perfect = 0;
        this.isPass = string.Empty;
    }
}
[UnityEngine.SerializeField]
public class ConfirmRoleInfo
{
    public int id { get; set; }
    public string name { get; set; }
    public string photo { get; set; }
    public string photoDisplay { get; set; }
    public int isLock { get; set; }
    public int statues { get; set; }
    public string costMoney { get; set; }
    public int type { get; set; }

    public void Init()
    {
        this.type = -1;
        costMoney = string.Empty;
        statues = -1;
        isLock = -1;
        photoDisplay = string.Empty;
        photo = string.Empty;
        name = string.Empty;
        this.id = -1;
    }
}

[UnityEngine.SerializeField]
public class ConfirmSelfInfo
{
    public int rank { get; set; }
    public int score { get; set; }
    public string token { get; set; }
    public int customNum { get; set; }
    public string userName { get; set; }

    public string head { get; set; }
}
//课谱进度
[UnityEngine.SerializeField]
public class UserCheckoutInfo
{
    public string paragraphId;
    public string roleId;
    public string role;//孙悟空，猪八戒
}
[UnityEngine.SerializeField]
public class ConfirmSongInfo
{
    public int score { get; set; }
    public string studyRecordId { get; set; }
    public int totleScore { get; set; }
    public int miss { get; set; }
    public int maxCombo { get; set; }
    public bool isPass { get; set; }
    public bool isGetGift { get; set; }
    public bool isGetPrize { get; set; }
    public string isExistence { get; set; }
    public int myRank { get; set; }
    public int excessNum { get; set; }
    public string url { get; set; }

    public void Init() {
        this.score = -1;
        this.studyRecordId = string.Empty;
        this.totleScore = -1;
        this.miss = -1;
        this.maxCombo = -1;
        this.isPass = false;
        this.isGetGift = false;
        this.isExistence = string.Empty;
        this.myRank = -1;
        this.excessNum = -1;
        this.url = string.Empty;
    }
}
