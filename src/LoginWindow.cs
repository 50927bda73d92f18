/*
 * Runs the login screen. A digit keypad builds the account and password, credentials saved in an
 * encrypted local file allow a one-tap login, and a registration form checks its fields before
 * sending them to the server. Awake caches the child objects, registers most click handlers and
 * wires the registration inputs. OnEnable runs on every show: it clears the cached game data and
 * reloads the saved credentials. Start attaches the remaining handlers once. Each server reply
 * comes back as JsonData to a callback passed to MusicGameNet. A successful login saves the
 * credentials if they changed, requests class types, and opens the main window only when that list
 * is non-empty.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoginWindow : BaseUIWindow
{
    private string account;
    private string password;
    /// <summary>
    /// Selects which value the keypad edits: true appends to account, false appends to password. It
    /// is switched by the Account and Password fields and reset to true by ClearData.
    /// </summary>
    private bool isAccount;
    private Text accountNum;
    private Text passwordNum;
    private Text displayAccount;
    private Text deviceId;
    private GameObject accountOn;
    private GameObject passwordOn;
    private GameObject num;
    private GameObject btn_clear;
    private GameObject btnLogin;
    private GameObject LoginBg;
    private GameObject AutomaticLogin;
    private GameObject backBtn;
    private GameObject btn_register;
    private GameObject registerBg;
    private GameObject btn_no;
    private GameObject btn_sure;
    private GameObject btn_getCode;
    private GameObject btn_regist;
    private InputField nameInput;
    private InputField phoneInput;
    private InputField passwordInput;
    private InputField checkInput;
    private InputField codeInput;
    private GameObject againGet;
    private GameObject tip;
    private GameObject success;
    private GameObject btn_success;
    private Text timer;
    private Text content;
    /// <summary>
    /// Both keypad fields stop accepting digits once their displayed text reaches this many
    /// characters.
    /// </summary>
    private int controlInputLength = 16;            //控制显示最大长度
    private Text nameCon;
    private Text accountCon;
    private GameObject btnExper;                           //体验课
    private GameObject btnDirect;                          //直接来看课
    private GameObject btn_context;
    private GameObject context;
    private GameObject btn_close;
    private Scrollbar conScroll;                     //滚动条
    private GameObject isActive;
    private GameObject btn_active;            //激活按钮
    private GameObject btn_cancle;

    private GameManager gameManager;
    private string userInfoPath;
    /// <summary>
    /// Maps each keypad child button to the digit parsed from its name, filled once by NumberClick.
    /// </summary>
    Dictionary<GameObject, int> numDic = new Dictionary<GameObject, int>();
    /// <summary>
    /// The temp fields hold the registration values last accepted by the onEndEdit validators.
    /// RegisterInfo compares the two password copies through them.
    /// </summary>
    private string tempName;
    private string tempPhone;
    private string tempCode;
    private string tempPassword;
    private string tempCheck;
    private string tempNum;
    /// <summary>
    /// Seconds left before a new verification code may be requested; counted down by ShowBtnCode
    /// and reset to 60 by GetCodeServer.
    /// </summary>
    private int tempTime = 60;                          //时间
    /// <summary>
    /// Counts the tips shown, so only the latest one's timer hides the shared tip panel.
    /// </summary>
    private int tipCount;
    /// <summary>
    /// Credentials last read from the local file. LoginServer compares them with the entered ones
    /// so the file is rewritten only when they differ; ClearData empties them.
    /// </summary>
    private string localAccount = string.Empty;
    private string localPassword = string.Empty;

    void Awake()
    {
        // Awake resolves every child by its hierarchy path. A renamed or missing node makes Find
        // return null, and the following .gameObject or GetComponent call then throws.
        gameManager = GameManager.Instance;

        isAccount = true;

        userInfoPath = AliYunDownload.Instance.userInfoPath;

        num = transform.Find("LoginBg/Num").gameObject;
        accountNum = transform.Find("LoginBg/Account/Content").gameObject.GetComponent<Text>();
        passwordNum = transform.Find("LoginBg/Password/Content").gameObject.GetComponent<Text>();

        accountOn = transform.Find("LoginBg/Account/On").gameObject;
        passwordOn = transform.Find("LoginBg/Password/On").gameObject;
        btnDirect = transform.Find("Btn_direction").gameObject;
        btnExper = transform.Find("Btn_exper").gameObject;
        btnLogin = transform.Find("Btn_Login").gameObject;
        btn_register = transform.Find("Btn_Register").gameObject;
        deviceId = transform.Find("number").GetComponent<Text>();

        LoginBg = transform.Find("LoginBg").gameObject;
        btn_regist = LoginBg.transform.Find("Btn_register").gameObject;

        backBtn = transform.Find("LoginBg/BackBtn").gameObject;

        AutomaticLogin = transform.Find("AutomaticLogin").gameObject;
        displayAccount = transform.Find("AutomaticLogin/account").gameObject.GetComponent<Text>();

        registerBg = transform.Find("RegisterBg").gameObject;
        btn_no = registerBg.transform.Find("btn_no").gameObject;
        btn_sure = registerBg.transform.Find("btn_sure").gameObject;
        btn_getCode = registerBg.transform.Find("btn_getCode").gameObject;
        phoneInput = registerBg.transform.Find("content/phone").GetComponent<InputField>();
        nameInput = registerBg.transform.Find("content/name").GetComponent<InputField>();
        passwordInput = registerBg.transform.Find("content/password").GetComponent<InputField>();
        checkInput = registerBg.transform.Find("content/surePassword").GetComponent<InputField>();
        codeInput = registerBg.transform.Find("content/code").GetComponent<InputField>();
        againGet = registerBg.transform.Find("againGet").gameObject;
        timer = againGet.transform.Find("time").GetComponent<Text>();
        tip = registerBg.transform.Find("tip").gameObject;
        content = tip.transform.Find("content").GetComponent<Text>();

        isActive = transform.Find("isActive").gameObject;
        success = transform.Find("Tip").gameObject;
        btn_success = success.transform.Find("sure").gameObject;
        nameCon = isActive.transform.Find("name").GetComponent<Text>();
        accountCon = isActive.transform.Find("account").GetComponent<Text>();
        btn_active = isActive.transform.Find("sure").gameObject;
        btn_cancle = isActive.transform.Find("cancle").gameObject;

        btn_context = transform.Find("Btn_Context").gameObject;
        context = transform.Find("Context").gameObject;
        btn_close = context.transform.Find("close").gameObject;
        conScroll = context.transform.Find("Scrollbar").GetComponent<Scrollbar>();

        RegisterEventClick(btnLogin, (go) =>
        {
            // Opens the keypad panel and hides the landing buttons and the other panels; the back
            // button restores them.
            btnLogin.Hide();
            btn_register.Hide();
            btn_context.Hide();
            LoginBg.Show();
            AutomaticLogin.Hide();
            registerBg.Hide();
            btnDirect.Hide();
            btnExper.Hide();
        });

        RegisterEventClick(btn_register, (go) =>
        {
            // Registration first asks the server whether registering is allowed; GetIsActiveServer
            // opens the form only on a success reply. Both register buttons share this path.
            MusicGameNet.GetInstance(null).GetIsActive(GetIsActiveServer);
        });

        RegisterEventClick(btn_regist, (go) =>
        {
            MusicGameNet.GetInstance(null).GetIsActive(GetIsActiveServer);
        });

        //点击体验课
        RegisterEventClick(btnExper, (go) =>
        {
            MacroPara.head = Resources.Load<Sprite>("head");
            gameManager.SetChooseSongInfo(1, 6);
            OpenUIWindow(WindowName.CourseWindow.ToString());
        });

        //点击直接看视频
        RegisterEventClick(btnDirect, (go) =>
        {
            gameManager.isDirectVideo = true;
            OpenUIWindow(WindowName.VideoWindow.ToString());
        });

        InitLoginBgButton();

        InitAutomaticLoginButton();

        // InitWindow rebuilds the landing state from the saved file; it then shows the three
        // landing buttons that the keypad panel had hidden.
        RegisterEventClick(backBtn, (go) => { InitWindow(); btnDirect.Show(); btnExper.Show(); btn_context.Show();  }, false);

        // On the 1080 screen ratio, the back and cancel buttons are shifted by the offset the
        // window manager holds for that ratio.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            backBtn.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
            btn_no.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }

        //addlistener
        nameInput.onEndEdit.AddListener(NameAddListener);
        // Each registration field is validated when editing ends. A rejected value clears both the
        // field and its temp copy.
        phoneInput.onEndEdit.AddListener(PhoneAddListener);
        codeInput.onEndEdit.AddListener(CodeAddListener);
        passwordInput.onEndEdit.AddListener(PasswordAddListener);
        checkInput.onEndEdit.AddListener(CheckAddListener);
    }

    private void OnEnable()
    {
        // Restores normal time. Both ShowTip and ShowBtnCode wait with scaled WaitForSeconds, so
        // they would stall if time were left paused.
        Time.timeScale = 1;
        isActive.Hide();
        btnDirect.Show();
        context.Hide();
        btnExper.Show();
        btn_context.Show();
        OpenUIWindow(WindowName.BeginAnimationWindow.ToString());
        // InitWindow runs on each enable, so every return to this window drops cached game data
        // and re-reads the saved credentials.
        InitWindow();
        //弹出纵享提示
        gameManager.isVipTips = true;
        gameManager.isDirectVideo = false;
        deviceId.text = MusicGameNet.GetInstance(null).deviceUniqueIdentifier;
    }

    void Start()
    {
        EventTriggerListener.Get(btn_getCode).onClick = (go) =>
        {
            // A code is requested only for exactly 11 characters beginning with "1"; the other
            // characters are not checked here. Anything else shows a tip instead.
            if (phoneInput.text.Length == 11)
            {
                string number = phoneInput.text.Substring(0, 1);
                if (number == "1")
                {
                    MusicGameNet.GetInstance(null).GetCode(phoneInput.text, GetCodeServer);
                }
                else
                {
                    StartCoroutine(ShowTip("请输入正确的手机号"));
                }
            }
            else
            {
                StartCoroutine(ShowTip("请输入正确的手机号"));
            }
        };

        EventTriggerListener.Get(btn_no).SetScaleChange(false).onClick = (go) =>
        {
            // Cancelling registration clears the form and hides all panels. ReadUserInfo then
            // brings back either the auto-login panel or the login and register buttons.
            nameInput.text = string.Empty;
            phoneInput.text = string.Empty;
            codeInput.text = string.Empty;
            passwordInput.text = string.Empty;
            checkInput.text = string.Empty;
            tempName = string.Empty;
            tempPhone = string.Empty;
            tempPassword = string.Empty;
            tempCheck = string.Empty;
            tempCode = string.Empty;
            LoginBg.Hide();
            AutomaticLogin.Hide();
            registerBg.Hide();
            againGet.Hide();
            timer.text = string.Empty;
            btnExper.Show();
            btnDirect.Show();
            btn_context.Show();
            ReadUserInfo();
            // Stops the code countdown and any pending tip. tempTime keeps its value, but
            // GetCodeServer sets it back to 60 before the next countdown.
            StopAllCoroutines();
        };

        EventTriggerListener.Get(btn_sure).onClick = (go) =>
        {
            RegisterInfo();
        };

        EventTriggerListener.Get(btn_success).onClick = (go) =>
        {
            LoginBg.Show();
            AutomaticLogin.Hide();
            registerBg.Hide();
            success.Hide();
        };

        EventTriggerListener.Get(btn_active).onClick = (go) =>
        {
            // Activation uses the token that LoginServer stored when the server reported the
            // account as not activated.
            MusicGameNet.GetInstance(null).GetSaveDevide(gameManager.token,GetSaveDevice);
        };

        EventTriggerListener.Get(btn_cancle).onClick = (go) =>
        {
            isActive.Hide();
            nameCon.text = string.Empty;
            accountCon.text = string.Empty;
        };

        //说明
        EventTriggerListener.Get(btn_context).onClick = (go) =>
        {
            context.Show();
            // A scrollbar value of 1 puts the instructions back at the top each time they open.
            conScroll.value = 1;
        };

        EventTriggerListener.Get(btn_close).onClick = (go) =>
        {
            context.Hide();
        };
    }

    /// <summary>
    ///初始化界面
    /// </summary>
    private void InitWindow()
    {
        // The order matters: ClearData hides every panel and wipes credentials, and only then does
        // ReadUserInfo decide which panel to show from the file.
        ClearData();

        gameManager.isLogin = false;
        gameManager.isSendHeart = true;
        ReadUserInfo();
    }

    /// <summary>
    /// 自动登录按钮点击回调
    /// </summary>
    private void InitAutomaticLoginButton()
    {
        RegisterEventClick("clickScreen", (go) =>
        {
            // Logs in with the credentials ReadUserInfo loaded; nothing happens while either one
            // is empty.
            if (account.Length != 0 && password.Length != 0)
            {
                MusicGameNet.GetInstance(null).Login(account, password, LoginServer);
            }
        }, false);

        //切换账号点击回调
        RegisterEventClick("SwitchAccount", (go) =>
        {
            // Switching account wipes the in-memory credentials, including localAccount and
            // localPassword. Any later successful login therefore rewrites the file, whatever the
            // values.
            ClearData();
            LoginBg.Show();
            btnDirect.Hide();
            btnExper.Hide();
            btn_context.Hide();
        });
    }

    /// <summary>
    /// 清楚登录缓存数据
    /// </summary>
    private void ClearData()
    {
        btnLogin.Hide();
        LoginBg.Hide();
        AutomaticLogin.Hide();
        registerBg.Hide();
        // Returns the keypad to the account field with the account highlight on, matching
        // isAccount = true.
        isAccount = true;
        accountNum.text = string.Empty;
        passwordNum.text = string.Empty;
        account = string.Empty;
        password = string.Empty;
        localAccount = string.Empty;
        localPassword = string.Empty;
        accountOn.SetActive(true);
        passwordOn.SetActive(false);
        InitRegisterInfo();
        InitData();
    }

    private void InitRegisterInfo()
    {
        nameInput.text = string.Empty;
        phoneInput.text = string.Empty;
        codeInput.text = string.Empty;
        passwordInput.text = string.Empty;
        checkInput.text = string.Empty;
        tempName = string.Empty;
        tempPhone = string.Empty;
        tempPassword = string.Empty;
        tempCheck = string.Empty;
        tempCode = string.Empty;
    }

    private void InitData()
    {
        // Empties every cached collection in GameManager and re-initialises its info objects. This
        // way data from a previous login cannot leak into the next one; the flag set below marks
        // that reset.
        gameManager.classTypeInfoDic.Clear();
        gameManager.courseInfoDic.Clear();
        gameManager.songbook.Clear();
        gameManager.baseInfoDic.Clear();
        gameManager.songInfoDic.Clear();
        gameManager.songRankDic.Clear();
        gameManager.examInfo.Clear();
        gameManager.gradeInfo.Clear();
        gameManager.songInfo.Clear();
        gameManager.newSongInfo.Clear();
        gameManager.searchInfo.Clear();
        gameManager.confirmRankInfo.Init();
        gameManager.confirmSongInfo.Init();
        gameManager.confirmRecordInfo.Init();
        gameManager.confirmRoleInfo.Init();
        gameManager.confirmInfo.Init();
        gameManager.userInfo.Init();
        gameManager.chooseSongInfo.Init();
        gameManager.Init();

        gameManager.isReset = true;
    }

    /// <summary>
    /// 登陆界面的按钮初始化
    /// </summary>
    private void InitLoginBgButton()
    {
        RegisterEventClick("Account", (go) =>
        {
            isAccount = true;
            accountOn.SetActive(true);
            passwordOn.SetActive(false);
        }, false);

        RegisterEventClick("Password", (go) =>
        {
            isAccount = false;
            accountOn.SetActive(false);
            passwordOn.SetActive(true);
        }, false);

        RegisterEventClick("Btn_Sure", (go) =>
        {
            if (account.Length != 0 && password.Length != 0)
            {
                MusicGameNet.GetInstance(null).Login(account, password, LoginServer);
            }
        });

        //初始化数字键单击回调
        NumberClick();

        //初始化数字键清除按钮回调
        NumberClear();
    }

    /// <summary>
    /// 数字键点击事件初始化
    /// </summary>
    private void NumberClick()
    {
        for (int i = 0; i < num.transform.childCount; i++)
        {
            GameObject temp = num.transform.GetChild(i).gameObject;
            // Each keypad child must be named with an integer, or int.Parse throws. Calling this
            // method a second time would throw on the duplicate dictionary keys.
            numDic.Add(temp, int.Parse((num.transform.GetChild(i).name)));
            EventTriggerListener.Get(temp).onClick = (go) =>
            {
                int value;
                // temp is declared inside the loop, so each closure captures its own button and
                // looks up its own digit.
                numDic.TryGetValue(temp, out value);

                if (isAccount)
                {
                    // The limit is checked against the displayed text. For the password, one "*"
                    // is shown per digit, so a digit 7 appends "*" to the display and "7" to
                    // password.
                    if (accountNum.text.Length < controlInputLength)
                    {
                        accountNum.text += value;
                        account += value;
                    }
                }
                else
                {
                    if (passwordNum.text.Length < controlInputLength)
                    {
                        passwordNum.text += "*";
                        password += value;
                    }
                }
            };
        }
    }

    /// <summary>
    /// 数字键清除按钮初始化
    /// </summary>
    private void NumberClear()
    {
        RegisterEventClick("Btn_Clear", (go) =>
        {
            if (isAccount)
            {
                if (accountNum.text.Length > 0)
                {
                    // Backspace drops the last character from the display and from the value
                    // together. This relies on both growing one character per key press.
                    accountNum.text = accountNum.text.Substring(0, accountNum.text.Length - 1);
                    account = account.Substring(0, account.Length - 1);
                }
            }
            else
            {
                if (passwordNum.text.Length > 0)
                {
                    passwordNum.text = passwordNum.text.Substring(0, passwordNum.text.Length - 1);
                    password = password.Substring(0, password.Length - 1);
                }
            }
        }, true);
    }

    /// <summary>
    ///登录接口
    /// </summary>
    /// <param name="data"></param>
    private void LoginServer(JsonData data)
    {
        // Only code "200" with message "success" counts as a login; code "400" carries a reason
        // number in message. Any other combination does nothing.
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData userInfoData = data["userInfo"];
            UserInfoNet info = JsonMapper.ToObject<UserInfoNet>(userInfoData.ToJson());

            // The userInfo object from the reply is copied into GameManager, and the account is
            // then set from the entered value rather than from the reply.
            ConfirmRoleDownload.GetInstance(null).LoadUserHeadPic(info.avatarURL);
            gameManager.userInfo.CopyContent(info);

            gameManager.userInfo.account = account;

            // Rewrites the file only when the entered credentials differ from those read from it.
            // A first login, with empty locals, always writes.
            if (localAccount != account || localPassword != password )
            {
                WriteUserInfo();
            }
         

            // isLogin is set as soon as the class-type request is sent; the main window opens
            // later in ClassTypeServer.
            MusicGameNet.GetInstance(null).GetClassTypeInfo(7, ClassTypeServer);
            gameManager.isLogin = true;
        }
        else if (code == "400")
        {
            switch (message)
            {
                case "1":                                       //未激活
                    // Message "1" stores the student's name, username and token in GameManager and
                    // shows the activation panel; the activate button later sends that token.
                    JsonData studentInfo = data["studentInfo"];
                    gameManager.userName = studentInfo["name"].ToString();
                    gameManager.username = studentInfo["username"].ToString();
                    gameManager.token = studentInfo["token"].ToString();

                    nameCon.text = gameManager.userName;
                    accountCon.text = gameManager.username;
                    isActive.Show();
                    break;
                case "2":                               //机子已关闭
                    GameInterface.GetInstance(null).OpenTips(TipName.deviceClose);
                    break;
                case "3":                                      //机子未添加
                    GameInterface.GetInstance(null).OpenTips(TipName.deviceNotAdd);
                    break;
                case "4":
                    GameInterface.GetInstance(null).OpenTips(TipName.deviceTimeout);
                    break;
                case "5":
                    GameInterface.GetInstance(null).OpenTips(TipName.organizationError);//该机器人所属机构和学生所属机构不匹配
                    break;
                case "6":
                    GameInterface.GetInstance(null).OpenTips(TipName.teacherAccount);
                    break;
                case "7":
                    GameInterface.GetInstance(null).OpenTips(TipName.specialAccount);//该账号为演示账号、新添加账号、网站病毒账号等（根据不同机构需求给予此错误提示）
                    break;
                case "8":
                    GameInterface.GetInstance(null).OpenTips(TipName.accountError);//账号密码错误
                    break;
            }
        }

    }

    /// <summary>
    /// Both handled replies hide the activation panel and show a success or failure tip; other
    /// replies leave the panel open.
    /// </summary>
    private void GetSaveDevice(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            isActive.Hide();
            GameInterface.GetInstance(null).OpenTips(TipName.success);
        }
        else if (code == "400" && message == "success")
        {
            isActive.Hide();
            GameInterface.GetInstance(null).OpenTips(TipName.faile);
        }
    }

    private void ClassTypeServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData classTypeData = data["classTypeInfo"];
            List<ClassTypeInfo> listTypeInfo = JsonMapper.ToObject<List<ClassTypeInfo>>(classTypeData.ToJson());

            if (listTypeInfo.Count > 0)
            {
                for (int i = 0; i < listTypeInfo.Count; i++)
                {
                    // Class types are keyed by classTypeId. A repeated id keeps the first entry,
                    // and the dictionary was cleared by InitData before this login.
                    if (!gameManager.classTypeInfoDic.ContainsKey(listTypeInfo[i].classTypeId))
                    {
                        gameManager.classTypeInfoDic.Add(listTypeInfo[i].classTypeId, listTypeInfo[i]);
                    }

                    ClassTypeInfo value;

                    // 检查词典是否包含键并返回值
                    if (gameManager.classTypeInfoDic.TryGetValue(listTypeInfo[i].classTypeId, out value))
                    {
                        if (value.classTypeState == 2)
                        {
                        }
                    }
                }

                // The main window opens only when the list has at least one entry; an empty list
                // just logs and leaves the login screen as it is.
                OpenUIWindow(WindowName.MainWindow.ToString());
            }
            else
            {
                Debug.Log("服务器返回内容为空");
            }
        }
    }

    /// <summary>
    /// 写用户账号密码到本地
    /// </summary>
    private void WriteUserInfo()
    {
        // The stored list always holds exactly account then password, which is the layout
        // ReadUserInfo checks for. The whole localSetInfo object is serialised, so other settings
        // in it are written too.
        gameManager.localSetInfo.userAccount.Clear();
        gameManager.localSetInfo.userAccount.Add(account);
        gameManager.localSetInfo.userAccount.Add(password);

        string json = JsonMapper.ToJson(gameManager.localSetInfo);
        FileTool.EncryptCreateFile(userInfoPath, json);
    }

    /// <summary>
    /// 读本地保存的用户的账号密码
    /// </summary>
    private void ReadUserInfo()
    {
        // An empty file result leaves the current localSetInfo untouched. A failure while loading
        // or parsing is only logged, and the method goes on with whatever localSetInfo already
        // held.
        try
        {
            string json = FileTool.DecodeLoadFileJson(userInfoPath);
            if (json != string.Empty)
            {
                gameManager.localSetInfo = JsonMapper.ToObject<LocalSetInfo>(json);
            }
        }
        catch
        {
            Debug.LogError("出错！！！");
        }

        List<string> info = gameManager.localSetInfo.userAccount;
        // Saved credentials are used only if the list has two entries and both are non-empty.
        // Otherwise the login and register buttons are shown.
        if (info.Count == 2 && info[0].Length > 0 && info[1].Length > 0)
        {
            account = info[0];
            password = info[1];
            // Recording the loaded pair lets LoginServer skip rewriting the file when the same
            // credentials log in again.
            localAccount = info[0];
            localPassword = info[1];

            displayAccount.text = "账号  " + info[0];
            AutomaticLogin.Show();
            btn_register.Hide();
            btnLogin.Hide();
        }
        else
        {
            btnLogin.Show();
            btn_register.Show();
        }
    }

    private void GetCodeServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            // The countdown starts only once the server confirms the code was sent; a countdown
            // still running is stopped, so one counts the shared seconds.
            tempTime = 60;
            // The coroutine is started by name because StopCoroutine with a string stops only
            // coroutines started by that same name. A repeat request thus restarts the countdown
            // instead of running two.
            StopCoroutine("ShowBtnCode");
            StartCoroutine("ShowBtnCode");
        }
    }

    private void NameAddListener(string str)
    {
        tempName = str;

        // Only the length is checked: 2 to 6 characters, whatever they are.
        if (tempName.Length < 2 || tempName.Length > 6)
        {
            TempTip("请输入2-6位中文");
            tempName = string.Empty;
            nameInput.text = string.Empty;
        }
    }

    private void PhoneAddListener(string str)
    {
        tempPhone = str;
        // Same rule as the get-code button: exactly 11 characters with a leading "1".
        if (tempPhone.Length != 11 || tempPhone.Substring(0, 1) != "1")
        {
            TempTip("请输入正确的手机号格式");
            tempPhone = string.Empty;
            phoneInput.text = string.Empty;
        }
    }

    private void CodeAddListener(string str)
    {
        tempCode = str;
    }

    private void PasswordAddListener(string str)
    {
        // Validation runs only while the event system's selected object has an InputField.
        // Otherwise tempPassword keeps its previous value.
        if (IsFocusOnInputText())
        {
            tempPassword = str;
            if (!IsNumber(str))
            {
                TempTip("请输入数字");
                tempPassword = string.Empty;
                passwordInput.text = string.Empty;
            }
            else
            {
                // An empty string passes IsNumber and is let through here. One character is
                // rejected, 2 to 11 digits are accepted, and 12 or more are rejected.
                if (tempPassword.Length > 11 || (tempPassword.Length < 2 && tempPassword.Length > 0))
                {
                    TempTip("请输入2-11位数字密码");
                    tempPassword = string.Empty;
                    passwordInput.text = string.Empty;
                }
            }
        }
    }

    private void CheckAddListener(string str)
    {
        if (IsFocusOnInputText())
        {
            // Same rules as PasswordAddListener, applied to the confirmation copy that
            // RegisterInfo compares.
            tempCheck = str;
            if (!IsNumber(str))
            {
                TempTip("请输入数字");
                tempCheck = string.Empty;
                checkInput.text = string.Empty;
            }
            else
            {
                if (tempCheck.Length > 11 || (tempCheck.Length < 2 && tempCheck.Length > 0))
                {
                    TempTip("请输入2-11位数字密码");
                    tempCheck = string.Empty;
                    checkInput.text = string.Empty;
                }
            }
        }
    }

    public bool IsNumber(string strInput)
    {
        // The pattern accepts only the ASCII digits 0-9. Because of the * it also matches the
        // empty string, so "" returns true.
        Regex r = new Regex(@"^[0-9]*$");
        if (r.IsMatch(strInput))
        {
            return true;
        }

        return false;
    }

    private void RegisterInfo()
    {
        // Completeness is checked on the field texts, but the match check uses tempCheck and
        // tempPassword, the values the listeners last accepted. The request itself sends the field
        // texts.
        if (nameInput.text.Length > 0 && phoneInput.text.Length > 0 && codeInput.text.Length > 0 && passwordInput.text.Length > 0 && checkInput.text.Length > 0)
        {
            if (tempCheck != tempPassword)
            {
                TempTip("两次输入的密码不一致");
            }
            else
            {
                MusicGameNet.GetInstance(null).GetRegisterUser(nameInput.text, phoneInput.text, passwordInput.text, codeInput.text, GetRegisterUserServer);
            }
        }
        else
        {
            StartCoroutine(ShowTip("请填写完整的信息"));
        }
    }

    private void GetRegisterUserServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            // The success panel's confirm button then opens the keypad login panel.
            success.Show();
        }
        else if (code == "402")
        {
            StartCoroutine(ShowTip("该手机号已经注册"));
        }
        else if (code == "400" && message == "2")
        {
            StartCoroutine(ShowTip("请输入正确的验证码"));
        }
    }

    private void GetIsActiveServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            // Clears any earlier form input before showing it. tip is hidden because a tip whose
            // coroutine was stopped by cancelling would otherwise still be active when the form
            // reappears.
            InitRegisterInfo();
            LoginBg.Hide();
            AutomaticLogin.Hide();
            registerBg.Show();
            tip.Hide();
            btnDirect.Hide();
            btnExper.Hide();
            btn_context.Hide();
        }
        else if (code == "400" && message == "2")
        {
            GameInterface.GetInstance(null).OpenTips(TipName.register);
        }
    }

    private void TempTip(string tip)
    {
        StartCoroutine(ShowTip(tip));
    }

    IEnumerator ShowBtnCode()
    {
        // Counts 60, 59, … 0 with one second between steps. At 0 the retry label is hidden and
        // cleared; after that wait tempTime becomes -1 and the loop ends, about 61 seconds in all.
        while (tempTime >= 0)
        {
            // Show is called on every step, so the label is visible again while the count is above
            // 0.
            againGet.Show();
            timer.text = tempTime.ToString();

            if (tempTime == 0)
            {
                againGet.Hide();
                timer.text = string.Empty;
            }

            yield return new WaitForSeconds(1f);
            tempTime--;
        }
    }

    /// <summary>
    /// Each tip stays 2.5 seconds and then clears the shared tip text, unless a later tip has taken
    /// the panel since.
    /// </summary>
    IEnumerator ShowTip(string con)
    {
        // Example: tip A starts at 0 s and takes count 1; tip B starts at 1 s and takes count 2.
        // At 2.5 s A sees 1 ≠ 2 and leaves B's text in place; at 3.5 s B hides the panel.
        int shown = ++tipCount;
        tip.Show();
        content.text = con;
        yield return new WaitForSeconds(2.5f);
        if (shown == tipCount)
        {
            tip.Hide();
            content.text = string.Empty;
        }
    }

    //true获取到焦点，false未获取到交点，一般用于文本输入框
    private bool IsFocusOnInputText()
    {
        // Returns true only when something is selected and that object has an InputField. With
        // nothing selected, the password listeners skip validation.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            return false;
        }

        if (EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() != null)
        {
            return true;
        }

        return false;
    }
}
