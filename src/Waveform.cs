/*
 * Draws the voice source's spectrum as a column of cubes plus a line: Start spawns one cube per
 * bin, and FixedUpdate, while that source plays, pushes each cube outward by its bin's level and
 * lets it drift back. Left_or_Right true places the column at positive x, and false mirrors it.
 */
using UnityEngine;
public class Waveform : MonoBehaviour
    {
        public bool Left_or_Right;
        public GameObject cube;
        Transform[] Cube_List;

        Vector3 cubePos;
        public float[] samples = new float[128];
        LineRenderer linerenderer;
        // Start is called before the first frame update
        void Start()
        {
            linerenderer = GetComponent<LineRenderer>();
            linerenderer.positionCount = samples.Length;

            Cube_List = new Transform[samples.Length];

            for (int i = 0; i < samples.Length; i++)
            {
                // With 128 bins, y falls in steps of 0.0375, from 3.8 at bin 0 to about -0.96 at
                // bin 127.
                float posy = 3.8f - i * 4.8f / samples.Length;

                float posx =Left_or_Right? GetWavePosX(i):-GetWavePosX(i);

                GameObject go = Instantiate(cube, new Vector3(posx, posy, 7f), Quaternion.identity);
              

                Cube_List[i] = go.transform;
                Cube_List[i].SetParent(transform);
            }
        }

        void FixedUpdate()
        {
            if (AudioManager.GetInstance().GetAudioState())
            {
                AudioManager.GetInstance().GetAudio().GetSpectrumData(samples, 0, FFTWindow.BlackmanHarris);
                for (int i = 0; i < samples.Length; i++)
                {
                    // Gain grows with the square of the bin, from 1.5 at bin 0 to about 647 at bin
                    // 127, lifting weak high bins. The clamp keeps x between the bin's rest
                    // position and 9.
                    float mul = 1.5f + i * i * 0.04f;

                    float _x=Mathf.Clamp(GetWavePosX(i) + samples[i] * mul, GetWavePosX(i), 9f);

                    float wavex=Left_or_Right?_x:-_x;

                    cubePos.Set(wavex, Cube_List[i].position.y,Cube_List[i].position.z );


                    Vector3 offset = Left_or_Right ? new Vector3(-0.1f, 0, 0) : new Vector3(0.05f, 0, 0);
                    linerenderer.SetPosition(i, cubePos + offset);
                    // Comparing absolute x works on both sides: a cube jumps out at once but
                    // returns only 0.03 toward the centre per step.
                    if (Mathf.Abs(Cube_List[i].position.x) < Mathf.Abs(cubePos.x))
                    {
                        Cube_List[i].position = cubePos;
                    }
                    else if (Mathf.Abs(Cube_List[i].position.x) > Mathf.Abs(cubePos.x))
                    {
                        Vector3 _offset = Left_or_Right ? new Vector3(-0.03f, 0, 0) : new Vector3(0.03f, 0, 0);
                        Cube_List[i].position += _offset;
                    }
                }
            }
        }
        float GetWavePosX(int i)
        {
            // Rest x runs from 3.5 at bin 0 to just under 7.5, for example 5.5 at bin 64 of 128.
            return 3.5f + i * 4f / samples.Length;
        }
    }
