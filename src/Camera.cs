using System;
using OpenTK.Mathematics;

public class Camera
{
    private float _yaw = -90.0f; // Obrót w poziomie (stopnie); -90 = patrzymy wzdłuż -Z
    private float _pitch = 0.0f; // Obrót w pionie (stopnie); 0 = na horyzont

    public Vector3 Position { get; set; }
    public Vector3 Front { get; private set; } // Kierunek patrzenia
    public Vector3 Right { get; private set; } // Poziomy kierunek w prawo (dla A/D)
    public float AspectRatio { get; set; }

    public Camera(Vector3 position, float aspectRatio)
    {
        Position = position;
        AspectRatio = aspectRatio;
        Rotate(0.0f, 0.0f); // Wyliczenie Front i Right
    }

    public Matrix4 GetViewMatrix()
    {
        return Matrix4.LookAt(Position, Position + Front, Vector3.UnitY);
    }

    public Matrix4 GetProjectionMatrix()
    {
        return Matrix4.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(70.0f), AspectRatio, 0.05f, 500.0f);
    }

    public void Rotate(float yawDelta, float pitchDelta)
    {
        _yaw += yawDelta;
        // Ograniczenie pionu, żeby nie patrzeć dokładnie w górę/dół
        _pitch = Math.Clamp(_pitch + pitchDelta, -89.0f, 89.0f);

        float yaw = MathHelper.DegreesToRadians(_yaw);
        float pitch = MathHelper.DegreesToRadians(_pitch);
        Front = new Vector3(MathF.Cos(yaw) * MathF.Cos(pitch), MathF.Sin(pitch), MathF.Sin(yaw) * MathF.Cos(pitch)).Normalized();
        Right = Vector3.Cross(Front, Vector3.UnitY).Normalized();
    }
}
