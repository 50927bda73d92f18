// Stand-in for the game's backend server: writes the songs' drum charts as Standard MIDI Files (--make-midi DIR).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public static class Midi
    {
        const int Division = 480, BarTicks = Division * 4;

        // Format 1: track 0 holds the 4/4 time signature and the tempo, track 1 the drums on
        // channel 10 (NoteOn 0x99 / NoteOff 0x89), one hit per 'x' of each drum's step pattern.
        public static void Write(string dir)
        {
            Directory.CreateDirectory(dir);
            foreach (JsonObject song in Store.Songs.Values)
            {
                int tempo = 60000000 / (int)song["bpm"];
                List<byte> conductor = new List<byte> { 0, 0xFF, 0x58, 4, 4, 2, 24, 8, 0, 0xFF, 0x51, 3, (byte)(tempo >> 16), (byte)(tempo >> 8), (byte)tempo };
                conductor.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });

                SortedDictionary<int, List<int[]>> events = new SortedDictionary<int, List<int[]>>();
                int bars = (int)song["bars"];
                foreach (KeyValuePair<string, JsonNode> drum in song["pattern"].AsObject())
                {
                    string steps = (string)drum.Value;
                    int step = BarTicks / steps.Length, note = int.Parse(drum.Key);
                    for (int bar = 0; bar < bars; bar++)
                    {
                        for (int i = 0; i < steps.Length; i++)
                        {
                            if (steps[i] == 'x')
                            {
                                int at = bar * BarTicks + i * step;
                                Add(events, at, new[] { 0x99, note, i == 0 ? 110 : 90 });
                                Add(events, at + step / 2, new[] { 0x89, note, 64 });
                            }
                        }
                    }
                }
                List<byte> drums = new List<byte> { 0, 0xFF, 0x03, 5 };
                drums.AddRange("Drums".Select(c => (byte)c));
                int last = 0;
                // At one tick, NoteOffs go before NoteOns.
                foreach (KeyValuePair<int, List<int[]>> e in events)
                {
                    foreach (int[] ev in e.Value.OrderBy(ev => ev[0]))
                    {
                        Delta(drums, e.Key - last);
                        last = e.Key;
                        drums.AddRange(ev.Select(b => (byte)b));
                    }
                }
                Delta(drums, bars * BarTicks - last);
                drums.AddRange(new byte[] { 0xFF, 0x2F, 0 });

                List<byte> file = new List<byte>();
                Chunk(file, "MThd", new byte[] { 0, 1, 0, 2, Division >> 8, Division & 0xFF });
                Chunk(file, "MTrk", conductor.ToArray());
                Chunk(file, "MTrk", drums.ToArray());
                string path = Path.Combine(dir, (int)song["songId"] + ".mid");
                File.WriteAllBytes(path, file.ToArray());
                Console.WriteLine("wrote " + path + " (" + Store.NoteCount((int)song["songId"]) + " notes)");
            }
        }

        static void Add(SortedDictionary<int, List<int[]>> events, int tick, int[] ev)
        {
            if (!events.ContainsKey(tick))
            {
                events[tick] = new List<int[]>();
            }
            events[tick].Add(ev);
        }

        static void Delta(List<byte> track, int value)
        {
            List<byte> bytes = new List<byte> { (byte)(value & 0x7F) };
            while ((value >>= 7) > 0)
            {
                bytes.Insert(0, (byte)(0x80 | (value & 0x7F)));
            }
            track.AddRange(bytes);
        }

        static void Chunk(List<byte> file, string id, byte[] data)
        {
            file.AddRange(id.Select(c => (byte)c));
            file.AddRange(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            file.AddRange(data);
        }
    }
}
