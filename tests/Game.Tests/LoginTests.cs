using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Helpers of the login and main menu tests: the stand-in's replies and the tip shown.</summary>
public static class LoginHelp
{
    /// <summary>Posts to one of the stand-in's endpoints as the client does and reads the reply.</summary>
    public static JsonData Post(string endpoint, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        using (var http = new HttpClient())
            return JsonMapper.ToObject(http.PostAsync("http://127.0.0.1:" + Harness.Port + "/magicservice/" + endpoint + ".htmls",
                new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
    }

    /// <summary>Registers a new account (password 123456) the way the registration form does.</summary>
    public static string NewUser()
    {
        string phone;
        do
            phone = "136" + new System.Random().Next(10000000, 99999999);
        while (StandInServer.Store.Users.ContainsKey(phone));
        Post("android/code", "phone", phone);
        Post("android/registerUser", "name", "新同学", "phone", phone, "password", "123456", "number", StandInServer.Store.SmsCodes[phone]);
        return phone;
    }

    /// <summary>Hands a reply to one of the login window's handlers, as MusicGameNet does.</summary>
    public static void Reply(string handler, JsonData data)
    {
        typeof(LoginWindow).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Harness.Window<LoginWindow>(), new object[] { data });
        Harness.Frames(15);
    }

    /// <summary>The picture of the tip on screen (TipsWindow), or null.</summary>
    public static string Tip()
    {
        if (!Harness.Shown("TipsWindow"))
            return null;
        Transform w = Harness.Window<TipsWindow>().transform;
        return new[] { "ToastBG", "NoBG/tip", "BG/tip" }.Select(p => w.Find(p))
            .Where(t => t.gameObject.activeInHierarchy).Select(t => t.GetComponent<Image>().sprite.name).FirstOrDefault();
    }

    /// <summary>Runs frames for a while of real time (for replies that should not come).</summary>
    public static void Settle(double seconds = 1)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            Harness.Frames(1);
            System.Threading.Thread.Sleep(5);
        }
    }
}

public class LoginTests
{
    private static void Keypad(string account, string password)
    {
        Harness.Do("tap LoginWindow/Btn_Login");
        Harness.Type(account);
        Harness.Do("tap LoginBg/Password");
        Harness.Type(password);
        Harness.Do("tap LoginWindow/Btn_Sure");
    }

    [Theory]
    [InlineData("13800000000", "")]
    [InlineData("", "123456")]
    public void AnEmptyFieldSendsNoLogin(string account, string password)
    {
        Harness.Boot();
        Keypad(account, password);
        LoginHelp.Settle();
        Assert.Null(LoginHelp.Tip());
        Assert.True(Harness.Shown("LoginWindow"));
    }

    [Theory]
    [InlineData("13800000000", "9", "accountError")]
    [InlineData("13700000000", "123456", "teacherAccount")]
    public void ARefusedLoginShowsItsTip(string account, string password, string tip)
    {
        Harness.Boot();
        Keypad(account, password);
        Harness.Until(() => LoginHelp.Tip() != null);
        Assert.Equal(tip, LoginHelp.Tip());
        Assert.False(GameManager.Instance.isLogin);
    }

    [Theory]
    [InlineData("2", "deviceClose")]
    [InlineData("3", "deviceNotAdd")]
    [InlineData("4", "deviceTimeout")]
    [InlineData("5", "organizationError")]
    [InlineData("7", "specialAccount")]
    public void DeviceErrorsShowTheirTips(string message, string tip)
    {
        Harness.Boot();
        LoginHelp.Reply("LoginServer", JsonMapper.ToObject("{\"code\":\"400\",\"message\":\"" + message + "\"}"));
        Assert.Equal(tip, LoginHelp.Tip());
    }

    [Fact]
    public void ActivatingTheDeviceLetsTheAccountIn()
    {
        Harness.Boot();
        Keypad("13900000000", "123456");
        Harness.Until(() => Harness.Active("LoginWindow/isActive"));
        Assert.Equal("王小棒", Harness.Text("isActive/name"));
        Harness.Do("tap isActive/sure");
        Harness.Until(() => LoginHelp.Tip() == "success");
        Assert.False(Harness.Active("LoginWindow/isActive"));
        Harness.Do("tap LoginWindow/Btn_Sure");
        Harness.Until(() => Harness.Shown("MainWindow"));
    }

    [Fact]
    public void QuickLoginUsesTheSavedAccount()
    {
        Harness.Boot();
        Harness.Login();
        Harness.Boot(root: Harness.Root);
        Assert.Equal("账号  13800000000", Harness.Text("AutomaticLogin/account"));
        Harness.Do("tap AutomaticLogin/clickScreen");
        Harness.Until(() => Harness.Shown("MainWindow"));
    }

    [Fact]
    public void SwitchAccountLogsInAnotherAndSavesIt()
    {
        Harness.Boot();
        string other = LoginHelp.NewUser();
        Harness.Login();
        Harness.Boot(root: Harness.Root);
        Harness.Do("tap AutomaticLogin/SwitchAccount");
        Assert.False(Harness.Active("LoginWindow/AutomaticLogin"));
        Harness.Type(other);
        Harness.Do("tap LoginBg/Password");
        Harness.Type("123456");
        Harness.Do("tap LoginWindow/Btn_Sure");
        Harness.Until(() => Harness.Shown("MainWindow"));
        Harness.Boot(root: Harness.Root);
        Assert.Equal("账号  " + other, Harness.Text("AutomaticLogin/account"));
    }

    [Fact]
    public void RegistrationWithTheSmsCodeCreatesTheAccount()
    {
        string phone = "137" + new System.Random().Next(10000000, 99999999);
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_Register");
        Harness.Until(() => Harness.Active("LoginWindow/RegisterBg"));
        Harness.Do("type content/name 小明");
        Harness.Do("type content/phone " + phone);
        Harness.Do("type content/password 1234");
        Harness.Do("type content/surePassword 1234");
        Harness.Do("tap RegisterBg/btn_getCode");
        Harness.Until(() => StandInServer.Store.SmsCodes.ContainsKey(phone) && Harness.Active("againGet/time"));
        Assert.Equal("60", Harness.Text("againGet/time"));
        Harness.Do("type content/code " + StandInServer.Store.SmsCodes[phone]);
        Harness.Do("tap RegisterBg/btn_sure");
        Harness.Until(() => StandInServer.Store.Users.ContainsKey(phone) && Harness.Active("LoginWindow/Tip/sure"));
        Harness.Do("tap Tip/sure");
        Assert.True(Harness.Active("LoginWindow/LoginBg"));
        Assert.False(Harness.Active("LoginWindow/RegisterBg"));
        Harness.Frames(62, 1f);
        Assert.False(Harness.Active("RegisterBg/againGet"));
    }

    [Theory]
    [InlineData("A", "", "", "", "", null, "请输入2-6位中文")]
    [InlineData("", "23456789012", "", "", "", null, "请输入正确的手机号格式")]
    [InlineData("", "", "12a", "", "", null, "请输入数字")]
    [InlineData("", "", "", "123456789012", "", null, "请输入2-11位数字密码")]
    [InlineData("", "", "", "", "", "btn_getCode", "请输入正确的手机号")]
    [InlineData("小明", "13612345678", "1234", "1234", "", "btn_sure", "请填写完整的信息")]
    [InlineData("小明", "13612345678", "1234", "1235", "0000", "btn_sure", "两次输入的密码不一致")]
    [InlineData("小明", "13612345678", "1234", "1234", "0000", "btn_sure", "请输入正确的验证码")]
    [InlineData("小明", "13800000000", "1234", "1234", "0000", "btn_sure", "该手机号已经注册")]
    public void RegistrationRefusalsShowTheirTip(string name, string phone, string password, string confirm, string code, string button, string tip)
    {
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_Register");
        Harness.Until(() => Harness.Active("LoginWindow/RegisterBg"));
        string[] fields = { "name", "phone", "password", "surePassword", "code" };
        string[] values = { name, phone, password, confirm, code };
        for (int i = 0; i < fields.Length; i++)
            if (values[i] != "")
                Harness.Do("type content/" + fields[i] + " " + values[i]);
        if (button != null)
            Harness.Do("tap RegisterBg/" + button);
        Harness.Until(() => Harness.Active("RegisterBg/tip"));
        Assert.Equal(tip, Harness.Text("RegisterBg/tip/content"));
    }

    [Fact]
    public void ALoginElsewhereSendsTheUserBackToLogin()
    {
        Harness.Boot();
        Harness.Login();
        LoginHelp.Post("android/login", "userAccount", "13800000000", "passWord", "123456", "deviceUniqueIdentifier", "another-tablet");
        Harness.Until(() => LoginHelp.Tip() == "otherLogin");
        Harness.Do("tap BG/certain");
        Harness.Until(() => Harness.Shown("LoginWindow"));
        Assert.False(GameManager.Instance.isLogin);
    }

    [Fact]
    public void LosingTheNetworkShowsItsTip()
    {
        Harness.Boot();
        Harness.Login();
        Engine.Network = NetworkReachability.NotReachable;
        Harness.Until(() => LoginHelp.Tip() == "internetExp");
        Assert.False(GameManager.Instance.isSendHeart);
    }
}
