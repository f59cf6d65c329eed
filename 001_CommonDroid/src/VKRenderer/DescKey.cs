/*
 * An immutable key made of descriptor type, shader stage and descriptor count. Equality and
 * hashing both cover all three fields.
 */
using System;
using Vulkan;

namespace Common.Droid.VKRenderer
{
	internal readonly struct DescKey
	{
		internal readonly VkDescriptorType Type;
		internal readonly VkShaderStageFlags Stage;
		internal readonly uint DescriptorCount;

		public DescKey(VkDescriptorType type, VkShaderStageFlags stage, uint descriptorCount)
		{
			Type = type;
			Stage = stage;
			DescriptorCount = descriptorCount;
		}

		public bool Equals(DescKey other)
		{
			return Type == other.Type && Stage == other.Stage && DescriptorCount == other.DescriptorCount;
		}

		public override bool Equals(object obj)
		{
			return obj is DescKey other && Equals(other);
		}

		public override int GetHashCode()
		{
			// The enums are cast to int, so the hash is fed the same values that equality
			// compares, and equal keys hash alike.
			return HashCode.Combine((int) Type, (int) Stage, DescriptorCount);
		}

		public static bool operator==(DescKey d1, DescKey d2)
		{
			return d1.Type == d2.Type && d1.Stage == d2.Stage && d1.DescriptorCount == d2.DescriptorCount;
		}

		public static bool operator !=(DescKey d1, DescKey d2)
		{
			return !(d1 == d2);
		}
	}
}
