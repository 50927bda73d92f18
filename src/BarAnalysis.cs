/*
 * Splits one bar of drum notes into beats and prepares them for staff layout. AnalysisBar walks
 * the beats in time order, passes each note to NoteAnalysis and each beat to BeatAnalysis, then
 * trims rests that a long note already covers, merges pairs of quarter rests into half rests and
 * adds tuplet brackets through HandleLegatoInfo. Up and down voices are handled separately: when
 * MusicScoreAnalysis.pointPart is set, KICK and HIHAT go to the down voice and all other drums go
 * up. Each beat's basicPos is the running sum of the earlier beat lengths, and the total becomes
 * the bar's basicLength.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarAnalysis : Singleton<BarAnalysis>
{
    /// <summary>
    /// Copied from MusicScoreAnalysis at the start of each AnalysisBar call; a note this close
    /// before a beat boundary is placed in the next beat.
    /// </summary>
    private double permissibleError;   //Allow the margin of error, in milliseconds. If 30 milliseconds is feasible, then there will be no look and feel duration difference.

    // allow the subsequent musical notes to equalize.
    // analysis each bar:
    public BarMidiInfo AnalysisBar(List<DrumMidiData> info, BarMidiInfo barInfo)
    {
        int quarterRest_upCount = 0;        //Record the number of consecutive half-break rests.
        int quarterRest_downCount = 0;      //Record the number of consecutive half-break rests in the point part.

        int quarterRest_upToCount = 0;      // Increase the count of the interval rest, which is extended by the half bar to avoid the quarter rest element appearing in the subsequent rest.
        int quarterRest_downToCount = 0;    //In the point part, increase the count of the interval rest so that the half rest element does not occur in the following rest.
        permissibleError = Singleton<MusicScoreAnalysis>.Instance.permissibleError;

        // barMidiInfo and barInfo are the same object, so beats are added to the caller's bar and
        // that same instance is returned.
        BarMidiInfo barMidiInfo = barInfo;
        // Milliseconds per beat at speed beats per minute: at speed 120 this is 60 / 120 * 1000 =
        // 500.
        double timeSpace = (60.0 / barInfo.speed) * 1000;                // 1/4 duration: existTime.
        int count = barInfo.unitNumber;                                   //Number of segments.

        float beatBasicPos = 0;

        // For any unitPat other than 4 a beat spans three units: at speed 120 timeSpace becomes
        // 500 / 2 * 3 = 750, and unitNumber 6 gives count 2. Integer division drops any remainder
        // of unitNumber.
        if (barInfo.unitPat != 4)//Three subdivisions.
        {
            timeSpace = timeSpace / 2 * 3;
            count = count / 3;
        }

        bool isUpExist = false;//Is there an up staff.
        bool isDownExist = false;//In the point part, there are no drum sounds on the staff.

        // Decides once per bar whether each voice has any note; a voice with none has all its
        // rests removed further down.
        for (int i = 0; i < info.Count; i++)
        {
            if (DrumSignalGet.FromSignal_Note(info[i].noteId) == DrumSignal.KICK || DrumSignalGet.FromSignal_Note(info[i].noteId) == DrumSignal.HIHAT)
            {
                if (Singleton<MusicScoreAnalysis>.Instance.pointPart)
                {
                    isDownExist = true;
                }
                else
                {
                    isUpExist = true;
                }
            }
            else
            {
                isUpExist = true;
            }
        }

        double splitTime = barInfo.beginTime;//Segmentation start time.

        // Index of the first note not yet placed. Notes are consumed in list order, so info must
        // be sorted by time.
        int noteStart = 0;//Split drum, from start to.

        //Query each musical note. The time is less than the current time segmentation time, so the note belongs to this segment, and as subsections1Bar1cans4verses.
        for (int i = 1; i <= count; i++)
        {
            BeatMidiInfo beatMidiInfo = new BeatMidiInfo();

            beatMidiInfo.index = i;
            beatMidiInfo.beginTime = splitTime;
            beatMidiInfo.existTime = timeSpace;
            beatMidiInfo.speed = barInfo.speed;

            // A bar with no notes gets a single whole rest on its first beat, and every beat gets
            // an equal share of a total basicLength of 20: with count 4 each beat is 5.
            if (info.Count == 0)
            {
                if (i == 1)
                {
                    RestInfo restInfo = new RestInfo(RestType.WholeRest, 10, barInfo.beginTime);
                    restInfo.basicPos.y = MidiPos.wholeRestY;
                    restInfo.basicLength = 20;
                    restInfo.prefabPath += 1;
                    beatMidiInfo.upRestInfoList.Add(restInfo);
                }
                beatMidiInfo.minNote = 60000.0 / barInfo.speed;
                beatMidiInfo.basicLength = 20f / count;
            }
            else
            {
                for (int j = noteStart; j < info.Count; j++)
                {
                    // A note joins this beat if it starts before the beat end minus the margin;
                    // the loop stops at the first later note and the next beat resumes from
                    // noteStart. Example: 500 ms beats from 0 and a 30 ms margin put a note at 480
                    // ms into beat 2.
                    if (info[j].time < splitTime + timeSpace - permissibleError)
                    {
                        // NoteAnalysis gets the beat's end time and length so it can type the note
                        // relative to this beat.
                        MidiInfo noteInfo = Singleton<NoteAnalysis>.Instance.AnalysisMidiData(info[j], info[j].existTime, barInfo.unitPat, splitTime + timeSpace, timeSpace);

                        if (Singleton<MusicScoreAnalysis>.Instance.pointPart)
                        {
                            if (noteInfo.MidiSignal == DrumSignal.KICK || noteInfo.MidiSignal == DrumSignal.HIHAT)
                            {
                                beatMidiInfo.downInfoList.Add(noteInfo);
                            }
                            else
                            {
                                beatMidiInfo.upInfoList.Add(noteInfo);
                            }
                        }
                        else
                        {
                            beatMidiInfo.upInfoList.Add(noteInfo);
                        }

                        noteStart = j + 1;
                    }
                    else
                    {
                        break;
                    }
                }

                beatMidiInfo = Singleton<BeatAnalysis>.Instance.AnalysisBeat(beatMidiInfo, count, barInfo.unitPat, barInfo.index);

                // A voice's rests are dropped when the bar has no note in that voice at all, or
                // when an earlier long note still covers this beat.
                if (isDownExist == false)
                {
                    beatMidiInfo.downRestInfoList.Clear();
                }

                else
                {
                    // A whole note sets the cover to 4 and a half note to 2; after the decrement,
                    // 3 or 1 following beats lose their rests. Example: a whole note on beat 1
                    // leaves counts 3, 2, 1 on beats 2 to 4, so each of them is cleared.
                    if (quarterRest_downToCount > 0)
                    {
                        beatMidiInfo.downRestInfoList.Clear();
                    }
                    if (beatMidiInfo.minDownNoteType == NoteType.WholeNote)
                    {
                        quarterRest_downToCount = 4;
                    }
                    else if (beatMidiInfo.minDownNoteType == NoteType.HalfNote)
                    {
                        quarterRest_downToCount = 2;
                    }
                    quarterRest_downToCount--;
                }

                if (isUpExist == false)
                {
                    beatMidiInfo.upRestInfoList.Clear();
                }
                else
                {
                    // Same covering rule as the down voice above.
                    if (quarterRest_upToCount > 0)
                    {
                        beatMidiInfo.upRestInfoList.Clear();
                    }

                    if (beatMidiInfo.minUpNoteType == NoteType.WholeNote)
                    {
                        quarterRest_upToCount = 4;
                    }
                    else if (beatMidiInfo.minUpNoteType == NoteType.HalfNote)
                    {
                        quarterRest_upToCount = 2;
                    }
                    quarterRest_upToCount--;
                }

                // Counts consecutive beats whose up voice starts with a quarter rest and turns two
                // of them into one half rest. The current beat is not yet in infoList, so
                // infoList[i - 2] is the previous beat and infoList[i - 3] the one before it.
                if (isUpExist == true)
                {
                    if (isExistQuarterRest(beatMidiInfo.upRestInfoList))
                    {
                        quarterRest_upCount++;
                        // On the beat numbered unitNumber the previous beat and this one are
                        // merged. Example in 4/4: rests on beats 3 and 4 make beat 3 a half rest
                        // and empty beat 4.
                        if (i == barInfo.unitNumber && quarterRest_upCount >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 2].upRestInfoList, beatMidiInfo.upRestInfoList, new Vector3(0, -5, 0));
                        }
                    }
                    else
                    {
                        // A run that ends before this beat merges the two beats just before it:
                        // rests on beats 1 and 2 followed by a note on beat 3 give a half rest on
                        // beat 1.
                        if (quarterRest_upCount >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 3].upRestInfoList, barMidiInfo.infoList[i - 2].upRestInfoList, new Vector3(0, -5, 0));
                        }

                        quarterRest_upCount = 0;
                    }
                }

                // Down-voice version of the same merge, with the half rest shifted by 16.5 in y
                // instead of -5.
                if (isDownExist == true)
                {
                    if (isExistQuarterRest(beatMidiInfo.downRestInfoList))
                    {
                        quarterRest_downCount++;
                        if (i == barInfo.unitNumber && quarterRest_downCount >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 2].downRestInfoList, beatMidiInfo.downRestInfoList, new Vector3(0, 16.5f, 0));
                        }
                    }
                    else
                    {
                        if (quarterRest_downCount >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 3].downRestInfoList, barMidiInfo.infoList[i - 2].downRestInfoList, new Vector3(0, 16.5f, 0));
                        }

                        quarterRest_downCount = 0;
                    }
                }
            }

            // splitTime always advances by a full beat, wherever the notes fell.
            splitTime += timeSpace;

            //The display is unbalanced,Equalization -line:
            HandleLegatoInfo(beatMidiInfo);

            // Each beat is placed right after the beats before it; the sum becomes
            // barInfo.basicLength.
            beatMidiInfo.basicPos = beatBasicPos;
            barMidiInfo.infoList.Add(beatMidiInfo);
            beatBasicPos += beatMidiInfo.basicLength;
        }

        barInfo.basicLength = beatBasicPos;

        return barMidiInfo;
    }

    //Is there a quarter rest.
    bool isExistQuarterRest(List<RestInfo> restInfo)
    {
        // Only the first rest in the list is checked.
        bool isExist = false;

        if (restInfo.Count > 0 && restInfo[0].restType == RestType.QuarterRest)
        {
            isExist = true;
        }

        return isExist;
    }

    /// <summary>
    /// Turns the first rest of firstRests into a half rest using the rest prefab numbered 2, moves
    /// it by offset and empties secondRests; firstRests needs at least one entry.
    /// </summary>
    void HandleHalfRest(List<RestInfo> firstRests, List<RestInfo> secondRests, Vector3 offset)
    {
        firstRests[0].restType = RestType.HalfRest;
        firstRests[0].prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + ResPath.Note + ResPath.Rest + 2;
        firstRests[0].basicPos += offset;
        secondRests.Clear();
    }

    /// <summary>
    /// Analysis, to show the imbalance of notes: the maximum y-b-line of the floor displayed when the lower-bass drum is relative to the most-up-note; the maximum b-y-line of the floor displayed when the key drum is the least-up-note.
    /// </summary>
    void HandleLegatoInfo(BeatMidiInfo beatMidiInfo)
    {
        // The up bracket sits at upMaxY plus 58 + 17.777779, and the down bracket at downMaxY
        // minus the same amount.
        float upY = beatMidiInfo.upMaxY + 58 + 17.777779f;

        HandleLegato(beatMidiInfo, beatMidiInfo.upInfoList, beatMidiInfo.minUpNoteType, upY);

        float downY = beatMidiInfo.downMaxY - 58 - 17.777779f;
        HandleLegato(beatMidiInfo, beatMidiInfo.downInfoList, beatMidiInfo.minDownNoteType, downY);
    }

    void HandleLegato(BeatMidiInfo beatMidiInfo, List<MidiInfo> infoList, NoteType minNoteType, float y)
    {
        int length = infoList.Count;
        // An empty voice, and any note type not tested here, gets no bracket.
        if (length > 0)
        {
            // A big triplet gets a 3 bracket at the last note's x, but only when its notes do not
            // all start at the same time.
            if (minNoteType == NoteType.BigTriplet && length >= 2)//The big triple 1 2 is also a triple.
            {
                if (infoList[0].BeginTime != infoList[length - 1].BeginTime)
                {
                    float x = infoList[length - 1].BasicPos.x;
                    LegatoLineInfo legatoLineInfo = new LegatoLineInfo(3, new Vector3(x, y, 0));
                    beatMidiInfo.legatoLineInfo.Add(legatoLineInfo);
                }
            }
            else if (minNoteType == NoteType.Triplet || minNoteType == NoteType.Quintuplet || minNoteType == NoteType.Septulet)
            {
                // The enum's integer value is passed as the bracket number. The bracket x is
                // centred: a beat length of 10 and a last note of length 2 give (10 - 2) / 2 = 4.
                int enum_length = (int)minNoteType;

                float x = (beatMidiInfo.basicLength - infoList[length - 1].BasicLength) / 2;
                LegatoLineInfo legatoLineInfo = new LegatoLineInfo(enum_length, new Vector3(x, y, 0));
                beatMidiInfo.legatoLineInfo.Add(legatoLineInfo);
            }
            else if (minNoteType == NoteType.Sextuplet)//Six tone has two situations.
            {
                // A beat whose notes are all sextuplets gets a 6 bracket; any mix with other note
                // types gets a 3 bracket.
                bool IsSextuplet = true;
                for (int i = 0; i < infoList.Count; i++)
                {
                    if (infoList[i].NoteType != NoteType.Sextuplet)
                    {
                        IsSextuplet = false;
                    }
                }
                if (IsSextuplet)
                {
                    float x = (beatMidiInfo.basicLength - infoList[length - 1].BasicLength) / 2;
                    LegatoLineInfo legatoLineInfo = new LegatoLineInfo(6, new Vector3(x, y, 0));
                    beatMidiInfo.legatoLineInfo.Add(legatoLineInfo);
                }
                else
                {
                    float x = (beatMidiInfo.basicLength - infoList[length - 1].BasicLength) / 2;
                    LegatoLineInfo legatoLineInfo = new LegatoLineInfo(3, new Vector3(x, y, 0));
                    beatMidiInfo.legatoLineInfo.Add(legatoLineInfo);
                }
            }
        }
    }
}
