/*
 * Play-mode test. SetUp loads the "JumpTest" scene, and the test waits for input and transition
 * setup and for the game state. It then swaps in a TestInput source, holds right and jump, and
 * after 1.3 s asserts that GroundChecker reports ground.
 */
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using InputSystem;


namespace Tests
{
    public class JumpTest
    {

        // A UnityTest behaves like a coroutine in Play Mode. In Edit Mode you can use
        // `yield return null;` to skip a frame.
        [UnityTest]
        public IEnumerator JumpTestWithEnumeratorPasses()
        {
            yield return null;
            var player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
            var ground = player.GetComponent<GroundChecker>();
            // If a manager is missing, the null-conditional yields null, which just waits one
            // frame.
            yield return Finder.GetManager<InputManager>()?.GetEndNewSceneSetup();
            yield return Finder.GetManager<TransitionManager>()?.GetEndNewSceneSetup();
            var sequenceManager = Finder.GetManager<SequenceManager>();
            // Waits with no limit of its own, so a scene that never reaches the game state keeps
            // the test waiting.
            yield return new WaitUntil(() => sequenceManager.isStateGame );

            TestInput testInput = new TestInput();
            // StartCoroutine needs a MonoBehaviour, and this test class is not one, so the
            // SequenceManager hosts the input coroutine.
            yield return sequenceManager.StartCoroutine(testInput.StartTestInput());
            //入力の初期化に時間がかかり返ってこなくなることがあるのでWaitForSecondsを噛ませる
            yield return new WaitForSeconds(3f);
            InputUtil.inst.SetIInput(testInput);
            testInput.SetValue(InputValue.Right, true);
            testInput.SetValue(InputValue.Jump, true);
            // Both inputs stay held for the whole 1.3 s before the ground check.
            yield return new WaitForSeconds(1.3f);

            Assert.IsTrue(ground.isGround);

        }

        [SetUp]
        public void Init()
        {
            // Runs before each test in this class.
            SceneManager.LoadScene("JumpTest");
        }
    }
}
