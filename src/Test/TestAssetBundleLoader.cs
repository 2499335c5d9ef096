/*
 * Asset bundle tests, each run after SetUp loads the "Resident" scene. One test checks that the
 * manifest loads. Two wait until an AssetBundleManager is registered and then load a bundle: once
 * by the name StageDict.Name2DataName derives from a stage name, and once by a plain asset path.
 * The last test only skips a frame.
 */
using System.Collections;
using System.Collections.Generic;
using NORROVIO.AssetBundles;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Tests
{
	public class TestAssetBundleLoader
	{
        [Test]
        public void ManifestIsLoaded ()
        {
            Assert.IsNotNull(AssetBundleLoader.LoadManifest());
		}

        [UnityTest]
        public IEnumerator ManagerGetFile ()
        {
            AssetBundleManager assetBundleManager = null;

            // Polls every frame with no limit, so a scene without the manager waits until the test
            // runner times the test out.
            while ( (assetBundleManager = Finder.GetManager<AssetBundleManager>()) == null)
            {
                yield return null;
            }

            Assert.IsNotNull(assetBundleManager);

            var fileName = StageDict.Name2DataName("Forest2_2");

            Assert.IsNotNull(assetBundleManager.LoadAssetBundleByCryptName(fileName));
        }

        [UnityTest]
        public IEnumerator ManagerGetCosFile()
        {
            AssetBundleManager assetBundleManager = null;

            while ((assetBundleManager = Finder.GetManager<AssetBundleManager>()) == null)
            {
                yield return null;
            }

            Assert.IsNotNull(assetBundleManager);

            Assert.IsNotNull(assetBundleManager.LoadAssetBundleByNaturalName("Cos1/Cos1_ui_stand_labiane_cos1.overrideController"));
        }

        // A UnityTest behaves like a coroutine in PlayMode
        // and allows you to yield null to skip a frame in EditMode
        [UnityTest]
        public IEnumerator TestAssetBundleLoaderWithEnumeratorPasses()
        {
            // yield to skip a frame
            yield return null;
        }

        /// <summary>
        /// SceneManager.LoadScene finishes on the next frame, so the plain [Test] ManifestIsLoaded
        /// runs before this scene has loaded.
        /// </summary>
        [SetUp]
        public void Init ()
        {
            SceneManager.LoadScene("Resident");
        }
    }
}
