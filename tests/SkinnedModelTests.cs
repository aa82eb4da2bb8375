using System;
using Microsoft.Xna.Framework;
using SkinnedModel;
using Xunit;

namespace AvoidAndAStar.Tests
{
    public class SkinnedModelTests
    {
        /// <summary>
        /// TestSkinning: a root bone and a child 10 up; its clip Walk, 1 s long, moves the child 5
        /// along X at 0.5 s.
        /// </summary>
        [Fact]
        public void PlayerGivesSkinTransformsOfTheClipAndLoopsPastItsDuration()
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            SkinningData skinningData = game.Content.Load<SkinningData>("TestSkinning");
            AnimationPlayer player = new AnimationPlayer(skinningData);
            // A quarter turn about Y takes X to -Z, and then the whole is moved 100 along X.
            Matrix root = Matrix.CreateRotationY(MathHelper.Pi / 2) * Matrix.CreateTranslation(100, 0, 0);

            player.StartClip(skinningData.AnimationClips["Walk"]);
            player.Update(TimeSpan.FromSeconds(0.6), true, root);
            Matrix[] skin = player.GetSkinTransforms();
            AssertNear(new Vector3(100, 0, 0), skin[0].Translation);
            AssertNear(new Vector3(100, 0, -5), skin[1].Translation);

            // 0.6 + 0.5 s is 0.1 s into the next loop, where only the first keyframe applies.
            player.Update(TimeSpan.FromSeconds(0.5), true, root);
            AssertNear(new Vector3(100, 0, 0), player.GetSkinTransforms()[1].Translation);
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, actual.ToString());
        }
    }
}
