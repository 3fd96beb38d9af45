/*
 * Parses a WAV byte array by finding the "fmt " and "data" chunks, then keeps the format bytes and
 * the sample bytes. Properties read format fields at fixed offsets. sampleData converts 8-bit or
 * 16-bit PCM to floats between -1 and 1, and ToAudioClip builds a clip from them. Other bit depths
 * come out as silence.
 */
using System;
using UnityEngine;

namespace WavManager
{
	public class WavFile
	{
		private byte[] riff;
		private byte[] fmt;
		private byte[] data;
		private int dataSize;

        private byte[] file_data;

		public WavFile(byte[] data)
		{
			file_data = data;

			// "fmt" と "data" とチャンクの開始位置を検索
			int fmt_start = SeekChankIndex(file_data, "fmt ");
			// Both chunks are taken as present; SeekChankIndex returns -1 for one that is missing.
			int data_start = SeekChankIndex(file_data, "data");

			// 各チャンクのバイト列を切り取る
			fmt = GetByteRange(file_data, fmt_start + 4, data_start);

			// The 4 bytes after the "data" tag give the sample byte count, and the samples start 8
			// bytes after the tag.
			dataSize = System.BitConverter.ToInt32(file_data, data_start + 4);

			this.data = GetByteRange(file_data, data_start + 8, data_start + 8 + dataSize);
		}

		/// <summary>
		/// フォーマットID
		/// </summary>
		public int formatId
		{
			get { 
				// fmt starts at the chunk's 4-byte size field, so each standard field sits 4 bytes
				// later: ID at 4, channels at 6, rate at 8, byte rate at 12, block align at 16,
				// bits at 18.
				return System.BitConverter.ToInt16(fmt, 4); // ID
			}
		}

		/// <summary>
		/// チャンネル数
		/// </summary>
		public int channel
		{
			get { 	
				return System.BitConverter.ToInt16(fmt, 6); // チャネル数
			}
		}

		/// <summary>
		/// サンプリングレート
		/// </summary>
		public int samplingRate
		{
			get {
				return System.BitConverter.ToInt32(fmt, 8); // サンプリングレート
			}
		}

		/// <summary>
		/// データ速度
		/// </summary>
		public int dataSpeed
		{
			get { 
				return System.BitConverter.ToInt32(fmt, 12); // データ速度
			}
		}

		/// <summary>
		/// ブロックサイズ
		/// </summary>
		public int blockSize
		{
			get { 	
				return System.BitConverter.ToInt16(fmt, 16); // ブロックサイズ
			}
		}

		/// <summary>
		/// 量子化するビット数
		/// </summary>
		public int bitRate
		{
			get { 	
				return System.BitConverter.ToInt16(fmt, 18); // 量子化ビット数
			}
		}

		/// <summary>
		/// サンプルを抽出する際に配列から進むステップ数を求める
		/// </summary>
		public int sampleDataStep
		{
			get {
				return bitRate / 8;
			}
		}

		/// <summary>
		/// ビットレートから全サンプルのサイズを求める
		/// </summary>
		public int sampleDataSize
		{
			get {
				// Counts samples across all channels: 176400 bytes of 16-bit data give 88200
				// values, which ToAudioClip splits over 2 channels into 44100 frames.
				return dataSize / sampleDataStep;
			}
		}

		/// <summary>
		/// バイトデータから float 配列に変換したサンプル値配列を抽出
		/// </summary>
		public float[] sampleData
		{
			get {
				return GetFloatData(data, bitRate, channel, samplingRate);
			}
		}

		/// <summary>
		/// AudioClip形式に変換
		/// </summary>
		public AudioClip ToAudioClip(string clipName, bool isStream = false, AudioClip.PCMReaderCallback reader = null, AudioClip.PCMSetPositionCallback newPosition = null)
		{
			// 空の clip を作る
			AudioClip clip = AudioClip.Create(clipName, sampleDataSize / channel, channel, samplingRate, false, isStream, reader, newPosition);
			// データセット
			clip.SetData(sampleData, 0);

			return clip;
		}

		// 生のサンプルを float 配列形式に変換
		private float[] GetFloatData(byte[] byte_data, int bitRate, int channel, int samplingRate)
		{
			int sampleSize = sampleDataSize;
			int step = sampleDataStep;

			float[] sampleData = new float[sampleSize];

			int idx = 0;
			// Channels stay interleaved as in the file, which is the layout AudioClip.SetData
			// takes.
			for (int i = 0; i < sampleSize; i++)
			{
				sampleData[i] = convertByteToFloatData(byte_data, idx, bitRate);
				idx += step;
			}

			return sampleData;
		}

		// バイト列から float に変換
		private float convertByteToFloatData(byte[] byte_data, int idx, int bitRate)
		{
			switch (bitRate)
			{
				case 8:
					// 8-bit samples are unsigned around 128: 0 gives -1.0, 128 gives 0 and 255
					// gives about 0.992.
					return (byte_data[idx] - 128) * (1.0f / Mathf.Pow(2, 7 /* 8 - 1 */));

				case 16:
					// 16-bit samples are signed: -32768 gives -1.0 and 32767 gives about 0.99997.
					short v = System.BitConverter.ToInt16(byte_data, idx);
					return v * (1.0f / Mathf.Pow(2, 15 /* 16 - 1 */));
			}
			// Any other bit depth still advances by bitRate / 8 bytes but yields 0.
			return 0f;
		}

        /// <summary>
        /// 指定したインデックス内のバイトを取得
        /// </summary>
        public static byte[] GetByteRange(byte[] data, long start, long end)
		{
			// end is exclusive, so the result holds end - start bytes.
			byte[] result = new byte[end - start];

			long ri = 0;
			for (long i = start; i < end; i++)
			{
				result[ri] = data[i];

				ri++;
			}

			return result;
		}

        /// <summary>
        /// チャンクが見つかれば、開始位置を返す
        /// </summary>
        public static int SeekChankIndex(byte[] file_data, string chankName)
        {
            byte[] chengeHitBytes = new byte[chankName.Length];

            char[] chengeHitChar = chankName.ToCharArray();

            for (int i = 0; i < chengeHitChar.Length; i++)
            {
                // Each character becomes one byte, which suits ASCII chunk names.
                chengeHitBytes[i] = (byte)chengeHitChar[i];
            }

            // The scan starts at byte 0 and returns the first match anywhere in the array.
            int index = 0;

            int returnIndex = 0;

            // After a mismatch the search starts again one byte after the last start, so an
            // overlapping start such as "ddata" is matched.
            for (int i = 0; i < file_data.Length; i++)
            {
                byte fileByte = file_data[i];

                byte bytesCompare = chengeHitBytes[index];

                if (fileByte == bytesCompare)
                {
                    index++;

                    if (index == 1)
                    {
                        // Marks where the current match began.
                        returnIndex = i;
                    }

                    if (index == chengeHitChar.Length)
                    {
                        return returnIndex;
                    }
                }
                else
                {
                    i -= index;
                    index = 0;
                }
            }

            return -1;
        }
	}
}
