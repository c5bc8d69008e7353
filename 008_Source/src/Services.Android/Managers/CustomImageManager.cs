/*
 * Resolves connection image names to large or small images and builds the list of sample image
 * sets. The static constructor indexes connection type descriptors under SystemPrefix plus their
 * TypeID. Names with that prefix are looked up there first and yield the descriptor's default
 * image. Any other name gets the size suffix and is loaded with Image.ImageNamed. Sample sets come
 * from a string-array resource and are built once, on the first request, then cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Graphics;
using Java.Lang;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using String = System.String;

namespace Services.Android.Managers
{
	public static class CustomImageManager
	{
		#region Private Fields

		private static List<CustomImageSet> _sampleImages;
		/// <summary>
		/// Maps SystemPrefix plus a descriptor's TypeID to that descriptor; filled only by the
		/// static constructor.
		/// </summary>
		private static readonly Hashtable DescriptorsHashtable;

		#endregion

		#region Public Fields

		public static String DefaultColorName => IconsColors.Blue;

		public const string SmallImageSuffix = "Small";
		public const string LargeImageSuffix = "Large";
		public const string SystemPrefix = "SYS_";
		public static String DefaultSamplePrefix => MsgResources.Sample;

		#endregion

		#region Constructors

		static CustomImageManager()
		{
			DescriptorsHashtable = new Hashtable();
			foreach (var desc in DataEntryConnectionTypeManager.Descriptors)
			{
				// Data-entry descriptors are registered first, and AddDescriptorIfMissing keeps
				// the first entry for a key, so they win over connection type descriptors that
				// share a TypeID.
				AddDescriptorIfMissing(SystemPrefix + desc.TypeID, desc);
			}

			foreach (ConnectionTypeDescriptor desc in ConnectionTypeManager.Descriptors)
			{
				AddDescriptorIfMissing(SystemPrefix + desc.TypeID, desc);
			}
		}

		#endregion

		#region Methods

		public static CustomImageSet[] GetCustomLargesImages()
		{
			// The first call builds the sample sets from resources; later calls reuse the cached
			// list.
			if (_sampleImages == null)
			{
				_sampleImages = GetSampleImages();
			}

			// ToArray hands out a new array, so callers cannot add or remove entries in the cached
			// list.
			return _sampleImages.ToArray();
		}

		public static IImage LoadCustomLargeImage(string imageName)
		{
			if (String.IsNullOrWhiteSpace(imageName))
			{
				return null;
			}

			// A prefixed name with no matching descriptor falls through to the resource lookup
			// below, with the suffix appended.
			if (imageName.StartsWith(SystemPrefix))
			{
				if (DescriptorsHashtable[imageName] is IConnectionTypeDescriptor desc)
				{
					return desc.DefaultLargeImage;
				}
			}

			//If image doesn't end with "Large" automatically add "Large" at the end then get image
			return Image.ImageNamed(imageName.EndsWith(LargeImageSuffix) ? imageName : imageName + LargeImageSuffix);
		}

		public static IImage LoadCustomSmallImage(string imageName)
		{
			if (String.IsNullOrWhiteSpace(imageName))
			{
				return null;
			}

			// Same lookup as the large variant, but returns the descriptor's small image and uses
			// the Small suffix, so "Server" loads "ServerSmall" and "ServerSmall" is left
			// unchanged.
			if (imageName.StartsWith(SystemPrefix))
			{
				if (DescriptorsHashtable[imageName] is IConnectionTypeDescriptor desc)
				{
					return desc.DefaultSmallImage;
				}
			}

			//If image doesn't end with "Small" automatically add "Small" at the end then get image
			return Image.ImageNamed(imageName.EndsWith(SmallImageSuffix) ? imageName : imageName + SmallImageSuffix);
		}

		private static void AddDescriptorIfMissing(string key, IConnectionTypeDescriptor desc)
		{
			// Skipping existing keys avoids the exception Hashtable.Add throws on a duplicate key.
			if (DescriptorsHashtable.ContainsKey(key))
			{
				return;
			}

			DescriptorsHashtable.Add(key, desc);
		}

		private static List<CustomImageSet> GetSampleImages()
		{
            var ret = new List<CustomImageSet>();

            var imageNames = new List<string>();
		    // Reads the names through the current activity's resources, so an activity must be
		    // available at the time of the first call.
		    imageNames.AddRange(ApplicationUtils.CurrentActivity.Resources.GetStringArray(Resource.Array.SampleImages));

            foreach (var imageName in imageNames)
			{
                CustomImageSet set = new CustomImageSet();
                set.ImageName = imageName;
                // The MD5 is computed from the image name string itself.
                set.ImageMD5 = EncryptionManager.CalculateMD5(imageName);
                set.LargeImage = Image.ImageNamed(imageName + LargeImageSuffix);
                set.SmallImage = Image.ImageNamed(imageName + SmallImageSuffix);
                ret.Add(set);
			}
			return ret;
		}

		#endregion
	}
}
