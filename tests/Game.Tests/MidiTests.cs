using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;
using UnityMidi;
using Xunit;

/// <summary>A song's .mid through MidiPlayer and the staff analysis (bars, beats, notes, rests).</summary>
public class MidiTests
{
    private const int Q = 480;

    /// <summary>
    /// Writes a drum .mid (480 ticks a quarter) from (tick, note, length) triples; the file's tempo
    /// is 120 BPM, changed to changeBpm at changeTick when given.
    /// </summary>
    private static string Write(int[] notes, int changeTick = 0, int changeBpm = 0)
    {
        var events = new MidiEventCollection(1, Q);
        events.AddEvent(new TempoEvent(500000, 0), 0);
        if (changeBpm > 0)
            events.AddEvent(new TempoEvent(60000000 / changeBpm, changeTick), 0);
        for (int i = 0; i < notes.Length; i += 3)
        {
            var on = new NoteOnEvent(notes[i], 10, notes[i + 1], 100, notes[i + 2]);
            events.AddEvent(on, 0);
            events.AddEvent(on.OffEvent, 0);
        }
        events.PrepareForExport();
        string path = Path.Combine(Harness.Root, "test.mid");
        MidiFile.Export(path, events);
        return path;
    }

    private static void Load(string path, int tempo)
    {
        bool done = false;
        MidiPlayer.GetInstance().LoadMidiData(path, tempo, () => done = true);
        Harness.Until(() => done);
    }

    private static List<BarMidiInfo> Analyse()
    {
        MidiPlayer.GetInstance().AnalysisProMidi();
        GameModeManager.LoadAndAnalysisMidi();
        return Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList;
    }

    private static List<BarMidiInfo> Bars(int[] notes, int tempo = -1, int changeTick = 0, int changeBpm = 0)
    {
        Harness.Boot();
        Load(Write(notes, changeTick, changeBpm), tempo);
        return Analyse();
    }

    private static string Notes(BeatMidiInfo beat)
    {
        return string.Join(" ", beat.upInfoList.Select(n => n.MidiSignal + ":" + n.NoteType));
    }

    [Fact]
    public void ASongFileIsReadAndAnalysedIntoItsNotesAndBars()
    {
        Harness.Boot();
        Load(Write(new[] { 0, 38, Q, Q, 38, Q, 2 * Q, 38, Q, 3 * Q, 38, Q, 4 * Q, 42, Q / 2, 9 * Q / 2, 42, Q / 2, 5 * Q, 36, Q, 6 * Q, 38, 2 * Q }), -1);
        Assert.Equal(120, MidiPlayer.GetInstance().Tempo);
        Assert.Equal(4000, MidiPlayer.GetInstance().TotalTime);
        List<BarMidiInfo> bars = Analyse();
        // The targets: the closed hi-hat (42) is struck as the hi-hat (44).
        Assert.Equal("38@0 38@500 38@1000 38@1500 44@2000 44@2250 36@2500 38@3000", string.Join(" ", AboutMidi.List_MidiData.Select(d => d.noteId + "@" + d.time)));
        Assert.Equal(new[] { 0.0, 2000 }, bars.Select(b => b.beginTime));
        Assert.All(bars, b => Assert.Equal((120f, 4, 4), (b.speed, b.unitNumber, b.unitPat)));
        Assert.Equal(new[] { "SNARE:QuarterNote", "SNARE:QuarterNote", "SNARE:QuarterNote", "SNARE:QuarterNote" }, bars[0].infoList.Select(Notes));
        // The half note fills beats 3 and 4: no rest after it.
        Assert.Equal(new[] { "CLOSEHIHAT:EighthNote CLOSEHIHAT:EighthNote", "KICK:QuarterNote", "SNARE:HalfNote", "" }, bars[1].infoList.Select(Notes));
        Assert.Empty(bars.SelectMany(b => b.infoList).SelectMany(b => b.upRestInfoList));
        var score = Singleton<MusicScoreAnalysis>.Instance;
        Assert.Equal(Enumerable.Range(0, 9).Select(i => i * 500.0), score.markInfo.Select(m => m.time));
        Assert.Equal(new[] { 2 }, score.barLineInfoList.Select(b => b.index));
    }

    [Theory]
    [InlineData(0, 0, 2, 4, 1000, 2)]
    [InlineData(1, 0, 3, 4, 1500, 3)]
    [InlineData(3, 0, 5, 4, 2500, 5)]
    [InlineData(4, 0, 3, 8, 750, 1)]
    [InlineData(5, 0, 6, 8, 1500, 2)]
    [InlineData(7, 0, 12, 8, 3000, 4)]
    [InlineData(1, 1, 3, 4, 1500, 3)]
    public void ATimeSignatureMarkerSetsTheMeterFromItsBarOn(int marker, int fromBar, int number, int pat, double barMs, int beats)
    {
        int at = fromBar * 4 * Q;
        List<BarMidiInfo> bars = Bars(new[] { 0, 38, Q, at, marker, 10, at + 12 * Q, 38, Q });
        Assert.All(bars.Take(fromBar), b => Assert.Equal((4, 4, 4), (b.unitNumber, b.unitPat, b.infoList.Count)));
        BarMidiInfo bar = bars[fromBar];
        Assert.Equal((number, pat, beats, 1f), (bar.unitNumber, bar.unitPat, bar.infoList.Count, bar.meterX));
        Assert.Equal(fromBar * 2000.0, bar.beginTime);
        Assert.Equal(barMs, bars[fromBar + 1].beginTime - bar.beginTime, 3);
        Assert.Equal(-1f, bars[fromBar + 1].meterX);
    }

    [Theory]
    [InlineData(-1, 0, 120, 4500, 120, 2000, 4000)]
    [InlineData(60, 0, 60, 9000, 60, 4000, 8000)]
    [InlineData(-1, 60, 120, 7000, 60, 2000, 6000)]
    [InlineData(90, 60, 90, 6000, 90, 2666.667, 5333.333)]
    public void AGivenTempoReplacesTheFilesTempoMap(int tempo, int changeTo, double first, int total, float bar2Speed, double bar2, double bar3)
    {
        Harness.Boot();
        Load(Write(new[] { 0, 38, Q, 4 * Q, 38, Q, 8 * Q, 38, Q }, 4 * Q, changeTo), tempo);
        Assert.Equal(first, MidiPlayer.GetInstance().Tempo);
        Assert.Equal(total, MidiPlayer.GetInstance().TotalTime);
        List<BarMidiInfo> bars = Analyse();
        Assert.Equal(3, bars.Count);
        Assert.Equal(bar2, bars[1].beginTime, 3);
        Assert.Equal(bar3, bars[2].beginTime, 3);
        Assert.Equal(bar2Speed, bars[1].speed);
        // A tempo marking is drawn on the first bar and where the tempo changes.
        Assert.Equal(bar2Speed != first ? 1f : -1f, bars[1].speedX);
    }

    [Theory]
    [InlineData(new[] { 0, 38, Q, Q, 38, Q, 4 * Q, 38, Q }, 0, "||HalfRest|")]
    [InlineData(new[] { 0, 38, Q, 2 * Q, 38, Q, 4 * Q, 38, Q }, 0, "|QuarterRest||QuarterRest")]
    [InlineData(new[] { 0, 38, Q / 2, Q, 38, Q, 2 * Q, 38, Q, 3 * Q, 38, Q, 4 * Q, 38, Q }, 0, "EighthRest|||")]
    [InlineData(new[] { 0, 38, 4 * Q, 8 * Q, 38, Q }, 1, "WholeRest|||")]
    // A dotted half is a half note, and a dotted quarter a quarter note, before their rests.
    [InlineData(new[] { 0, 38, 3 * Q, 3 * Q, 38, Q, 4 * Q, 38, Q }, 0, "||QuarterRest|")]
    [InlineData(new[] { 0, 38, 3 * Q / 2, 3 * Q / 2, 38, Q / 2, 2 * Q, 38, 2 * Q, 4 * Q, 38, Q }, 0, "|EighthRest||")]
    public void TheGapsOfABarBecomeItsRests(int[] notes, int bar, string rests)
    {
        List<BarMidiInfo> bars = Bars(notes);
        Assert.Equal(rests, string.Join("|", bars[bar].infoList.Select(b => string.Join(",", b.upRestInfoList.Select(r => r.restType)))));
    }

    [Fact]
    public void EachRowsMarksCarryThatRowsLength()
    {
        // Three bars of quarters fill the first row, four empty bars the second, bar 8 the third.
        Bars(Enumerable.Range(0, 12).Select(i => i * Q).Append(28 * Q).SelectMany(t => new[] { t, 38, Q }).ToArray());
        var marks = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        Assert.Equal(new[] { 6000.0, 8000 }, new[] { 1, 2 }.Select(row => marks.Where(m => m.lineIndex == row).Select(m => m.existTime).Distinct().Single()));
    }

    [Fact]
    public void AFileWithoutDrumNotesGivesAnEmptyScore()
    {
        Assert.Empty(Bars(new[] { 0, 10, Q }));
        Assert.Empty(Singleton<MusicScoreAnalysis>.Instance.markInfo);
    }

    [Theory]
    [InlineData(new[] { 0, 38, 160, 160, 38, 160, 320, 38, 160, Q, 38, Q }, "SNARE:Triplet SNARE:Triplet SNARE:Triplet")]
    [InlineData(new[] { 0, 38, 288, 320, 38, 288, 640, 38, 288, 2 * Q, 38, Q }, "SNARE:BigTriplet SNARE:Triplet")]
    [InlineData(new[] { 320, 9, 10, 0, 38, 288, 320, 38, 288, 640, 38, 288, 2 * Q, 38, Q }, "SNARE:BigTriplet SNARE:BigTriplet")]
    public void TripletsAreReadAsTripletsAndATripletMarkerKeepsANoteOverTheBeatWhole(int[] notes, string firstBeat)
    {
        BeatMidiInfo beat = Bars(notes)[0].infoList[0];
        Assert.Equal(firstBeat, Notes(beat));
        Assert.Equal(new[] { 3 }, beat.legatoLineInfo.Select(l => l.legatoDigit));
    }
}
