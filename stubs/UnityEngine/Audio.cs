// Stand-in of the Unity engine, written for this project's calls: AudioClip and AudioSource (nothing is heard).
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		// Length from the header of a RIFF/WAVE file: data bytes / bytes per second.
		internal static AudioClip LoadWav(string file)
		{
			try
			{
				using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
				{
					if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF")
						return null;
					r.ReadInt32();
					if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE")
						return null;
					int byteRate = 0;
					while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
					{
						string id = Encoding.ASCII.GetString(r.ReadBytes(4));
						uint size = r.ReadUInt32();
						long next = r.BaseStream.Position + size + (size & 1);
						if (id == "fmt ")
						{
							r.ReadBytes(8);
							byteRate = r.ReadInt32();
						}
						else if (id == "data" && byteRate > 0)
						{
							return new AudioClip { length = (float)size / byteRate };
						}
						r.BaseStream.Position = next;
					}
				}
			}
			catch (IOException)
			{
			}
			return null;
		}
	}

	// Plays on the unscaled clock, as sound does when the game is paused by timeScale.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		bool playing;
		float start;

		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null)
					return false;
				if (loop || Time.realtimeSinceStartup < start + clip.length)
					return true;
				playing = false;
				return false;
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			playing = true;
			start = Time.realtimeSinceStartup + delay;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
