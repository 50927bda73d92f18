/*
 * Builds a lookup from window name to resource path, where each path is "window/" followed by the
 * name. InitWindowInfo first fills dicNotJumpWindow with three names, then fills dicWindowInfo. It
 * returns that same dictionary object rather than a copy, so changes a caller makes show up here
 * too.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowManager : Singleton<WindowManager>
{
    public Vector3 pos1080 = new Vector3(105f, 0, 0);

    /// <summary>
    /// Keys come from WindowName members through ToString, so a lookup has to use the same
    /// enum-name string.
    /// </summary>
    Dictionary<string, string> dicWindowInfo = new Dictionary<string, string>();
    public Dictionary<string, string> dicNotJumpWindow = new Dictionary<string, string>();


    /// <summary>
    /// Call once per instance. Dictionary.Add throws ArgumentException on an existing key, and
    /// AddNotJumpWindow runs first, so a repeat call fails there before dicWindowInfo is touched.
    /// </summary>
    public Dictionary<string, string> InitWindowInfo()
    {
        AddNotJumpWindow();

        // Each path is "window/" plus the same name used as its key. A new window needs both a
        // WindowName member and a line here, and the two must not repeat an existing key.
        dicWindowInfo.Add(WindowName.AnimalGameWindow.ToString(), "window/AnimalGameWindow");
        dicWindowInfo.Add(WindowName.CertificateWindow.ToString(), "window/CertificateWindow");
        dicWindowInfo.Add(WindowName.CourseWindow.ToString(), "window/CourseWindow");
        dicWindowInfo.Add(WindowName.FruitGameWindow.ToString(), "window/FruitGameWindow");
        dicWindowInfo.Add(WindowName.GameOverWindow.ToString(), "window/GameOverWindow");
        dicWindowInfo.Add(WindowName.GradeTestWindow.ToString(), "window/GradeTestWindow");
        dicWindowInfo.Add(WindowName.LessonWindow.ToString(), "window/LessonWindow");
        dicWindowInfo.Add(WindowName.LoadingWindow.ToString(), "window/LoadingWindow");
        dicWindowInfo.Add(WindowName.MagicLibraryWindow.ToString(), "window/MagicLibraryWindow");
        dicWindowInfo.Add(WindowName.MyResultWindow.ToString(), "window/MyResultWindow");
        dicWindowInfo.Add(WindowName.ProGameWindow.ToString(), "window/ProGameWindow");
        dicWindowInfo.Add(WindowName.ResultListWindow.ToString(), "window/ResultListWindow");
        dicWindowInfo.Add(WindowName.SearchWindow.ToString(), "window/SearchWindow");
        dicWindowInfo.Add(WindowName.StudyRecordWindow.ToString(), "window/StudyRecordWindow");
        dicWindowInfo.Add(WindowName.VideoWindow.ToString(), "window/VideoWindow");
        dicWindowInfo.Add(WindowName.PersonalWindow.ToString(), "window/PersonalWindow");
        dicWindowInfo.Add(WindowName.BeginAnimationWindow.ToString(), "window/BeginAnimationWindow");
        dicWindowInfo.Add(WindowName.StartWindow.ToString(), "window/StartWindow");
        dicWindowInfo.Add(WindowName.LoginWindow.ToString(), "window/LoginWindow");
        dicWindowInfo.Add(WindowName.MainWindow.ToString(), "window/MainWindow");
        dicWindowInfo.Add(WindowName.PauseWindow.ToString(), "window/PauseWindow");
        dicWindowInfo.Add(WindowName.CollectTipWindow.ToString(), "window/CollectTipWindow");
        dicWindowInfo.Add(WindowName.MissionHeadWindow.ToString(), "window/MissionHeadWindow");
        dicWindowInfo.Add(WindowName.ConfirmConditionWindow.ToString(), "window/ConfirmConditionWindow");
        dicWindowInfo.Add(WindowName.ConfirmEndWindow.ToString(), "window/ConfirmEndWindow");
        dicWindowInfo.Add(WindowName.NoticeWindow.ToString(), "window/NoticeWindow");
        dicWindowInfo.Add(WindowName.ConfirmWindow.ToString(), "window/ConfirmWindow");
        dicWindowInfo.Add(WindowName.ConfirmRecordWindow.ToString(), "window/ConfirmRecordWindow");
        dicWindowInfo.Add(WindowName.ConfirmRoleWindow.ToString(), "window/ConfirmRoleWindow");
        dicWindowInfo.Add(WindowName.LoadDataTipWindow.ToString(), "window/LoadDataTipWindow");
        dicWindowInfo.Add(WindowName.TipsWindow.ToString(), "window/TipsWindow");
        dicWindowInfo.Add(WindowName.ConfirmPrizeWindow.ToString(), "window/ConfirmPrizeWindow");
        dicWindowInfo.Add(WindowName.ConfirmRuleWindow.ToString(), "window/ConfirmRuleWindow");
        dicWindowInfo.Add(WindowName.LessonTipWindow.ToString(), "window/LessonTipWindow");
        dicWindowInfo.Add(WindowName.VipTipsWindow.ToString(), "window/VipTipsWindow");
        dicWindowInfo.Add(WindowName.JoinClassRoomWindow.ToString(), "window/JoinClassRoomWindow");
        dicWindowInfo.Add(WindowName.ClassRoomWindow.ToString(), "window/ClassRoomWindow");
        dicWindowInfo.Add(WindowName.ClassRoomRecordWindow.ToString(), "window/ClassRoomRecordWindow");
        dicWindowInfo.Add(WindowName.ClassRoomRecordDetailWindow.ToString(), "window/ClassRoomRecordDetailWindow");
        dicWindowInfo.Add(WindowName.OneMoreEndWindow.ToString(), "window/OneMoreEndWindow"); 
        dicWindowInfo.Add(WindowName.OneMoreTipWindow.ToString(), "window/OneMoreTipWindow"); 
        dicWindowInfo.Add(WindowName.HomeworkWindow.ToString(), "window/HomeworkWindow"); 
        dicWindowInfo.Add(WindowName.HomeWorkSongWindow.ToString(), "window/HomeWorkSongWindow"); 
        dicWindowInfo.Add(WindowName.HomeworkStartWindow.ToString(), "window/HomeworkStartWindow"); 
        dicWindowInfo.Add(WindowName.HomeworkDetailWindow.ToString(), "window/HomeworkDetailWindow"); 
        dicWindowInfo.Add(WindowName.HomeworkEndWindow.ToString(), "window/HomeworkEndWindow");
        dicWindowInfo.Add(WindowName.ABWindow.ToString(), "window/ABWindow");
        dicWindowInfo.Add(WindowName.ABShowInfoWindow.ToString(), "window/ABShowInfoWindow");
        dicWindowInfo.Add(WindowName.VideoClassWindow.ToString(), "window/VideoClassWindow");
        dicWindowInfo.Add(WindowName.VideoListWindow.ToString(), "window/VideoListWindow");
        dicWindowInfo.Add(WindowName.HandGameWindow.ToString(), "window/HandGameWindow");

        return dicWindowInfo;
    }

    /// <summary>
    /// Every value is the same "notJump" text, so the entries act as a set of window names. The
    /// names must also be unique, or Add throws.
    /// </summary>
    void AddNotJumpWindow()
    {
        dicNotJumpWindow.Add(WindowName.LoadDataTipWindow.ToString(), "notJump");
        dicNotJumpWindow.Add(WindowName.TipsWindow.ToString(), "notJump");
        dicNotJumpWindow.Add(WindowName.PauseWindow.ToString(), "notJump");
    }
}
