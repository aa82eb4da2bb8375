using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AvoidAndAStar
{
    /// <summary>
    /// A free camera for the 853x480 window. W and S move it along where it looks, A and D
    /// sideways, and the mouse's offset from the window centre turns it. It starts above the
    /// ground's near edge, looking down at the middle of the ground, (640, 0, 640).
    /// </summary>
    class Camera
    {
        // Units a second, and radians a pixel of mouse offset.
        const float moveSpeed = 300;
        const float turnSpeed = 0.002f;
        const int centreX = 853 / 2;
        const int centreY = 480 / 2;

        Vector3 position = new Vector3(640, 1300, 1700);
        float yaw = 0;
        float pitch = -(float)Math.Atan2(1300, 1060);

        Matrix viewMatrix;
        Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 853f / 480f, 1, 10000);

        public Camera()
        {
            Update();
        }

        public Matrix ViewMatrix
        {
            get { return viewMatrix; }
        }

        public Matrix ProjectionMatrix
        {
            get { return projectionMatrix; }
        }

        Matrix Rotation
        {
            get { return Matrix.CreateRotationX(pitch) * Matrix.CreateRotationY(yaw); }
        }

        public void ProcessInput(KeyboardState keyboardState, MouseState mouseState, float seconds)
        {
            yaw -= (mouseState.X - centreX) * turnSpeed;
            // Kept short of straight up or down, where the view has no up direction.
            pitch = MathHelper.Clamp(pitch - (mouseState.Y - centreY) * turnSpeed, -1.5f, 1.5f);

            Vector3 forward = Vector3.Transform(Vector3.Forward, Rotation);
            Vector3 right = Vector3.Transform(Vector3.Right, Rotation);
            float distance = moveSpeed * seconds;

            if (keyboardState.IsKeyDown(Keys.W))
                position += forward * distance;
            if (keyboardState.IsKeyDown(Keys.S))
                position -= forward * distance;
            if (keyboardState.IsKeyDown(Keys.D))
                position += right * distance;
            if (keyboardState.IsKeyDown(Keys.A))
                position -= right * distance;
        }

        public void Update()
        {
            Vector3 forward = Vector3.Transform(Vector3.Forward, Rotation);
            viewMatrix = Matrix.CreateLookAt(position, position + forward, Vector3.Up);
        }
    }
}
