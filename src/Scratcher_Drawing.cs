/*
 * Paints anti-aliased line segments into a texture for the scratch card. The segment is mapped
 * from rect space into texture pixels, and each pixel in its bounding box is sampled against the
 * segment. The pixel is then blended toward the brush color by its coverage and an edge falloff.
 */
using UnityEngine;

public static class Scratcher_Drawing
{
	public static Samples NumSamples = Samples.Samples4;

	// Paints a soft line from aFrom to aTo (points in the rect's screen space) into aTexture.
	// Counts the pixels that become fully transparent into anAlphaPixels. The caller applies the texture.
	public static void PaintLine(Vector2 aFrom, Vector2 aTo, float aWidth, Color aColor, float aHardness, Texture2D aTexture, ref int anAlphaPixels, float aRectWidth, float aRectHeight)
	{
		float scaleX = aTexture.width / aRectWidth;
		float scaleY = aTexture.height / aRectHeight;
		Vector2 from = new Vector2(aFrom.x * scaleX, aFrom.y * scaleY);
		Vector2 to = new Vector2(aTo.x * scaleX, aTo.y * scaleY);
		float radius = aWidth * 0.5f * scaleX;

		// The bounding box is the segment widened by the radius and clipped to the texture; when
		// it lies wholly outside, nothing is painted.
		int minX = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(from.x, to.x) - radius));
		int maxX = Mathf.Min(aTexture.width - 1, Mathf.CeilToInt(Mathf.Max(from.x, to.x) + radius));
		int minY = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(from.y, to.y) - radius));
		int maxY = Mathf.Min(aTexture.height - 1, Mathf.CeilToInt(Mathf.Max(from.y, to.y) + radius));
		if (minX > maxX || minY > maxY)
			return;

		// None takes one sample and RotatedDisc takes four; any other setting takes 2 raised to
		// the enum's value.
		int nrSamples = NumSamples == Samples.None ? 1 : NumSamples == Samples.RotatedDisc ? 4 : 1 << (int)NumSamples;
		Color[] pixels = aTexture.GetPixels();

		for (int y = minY; y <= maxY; y++)
		{
			for (int x = minX; x <= maxX; x++)
			{
				int hits = 0;
				for (int s = 0; s < nrSamples; s++)
				{
					// With four samples the x offsets are 0.125, 0.375, 0.625 and 0.875 and the y
					// offsets are 0.5, 0.118, 0.736 and 0.354, spread over the pixel.
					Vector2 sample = new Vector2(x + (s + 0.5f) / nrSamples, y + Frac(s * 0.618034f + 0.5f));
					if (DistanceToLine(sample, from, to) <= radius)
						hits++;
				}
				if (hits == 0)
					continue;

				float distance = DistanceToLine(new Vector2(x + 0.5f, y + 0.5f), from, to);
				// Coverage fraction times the edge falloff: with hardness 10, a pixel centre at
				// 0.95 of the radius gets (0.05) * 10 = 0.5, and anything within 0.9 of the radius
				// gets the full falloff.
				float strength = (float)hits / nrSamples * Mathf.Clamp01((radius - distance) / radius * aHardness);
				int index = y * aTexture.width + x;
				Color oldColor = pixels[index];
				pixels[index] = Color.Lerp(oldColor, aColor, strength);
				// Only pixels going from visible to fully transparent are counted, so repainting a
				// cleared pixel adds nothing.
				if (oldColor.a > 0f && pixels[index].a <= 0f)
					anAlphaPixels++;
			}
		}

		aTexture.SetPixels(pixels);
	}

	static float Frac(float aValue)
	{
		return aValue - Mathf.FloorToInt(aValue);
	}

	static float DistanceToLine(Vector2 aPoint, Vector2 aFrom, Vector2 aTo)
	{
		Vector2 line = aTo - aFrom;
		float lengthSqr = line.x * line.x + line.y * line.y;
		// Projects the point onto the segment, clamped to its ends; a zero-length segment measures
		// the distance to aFrom.
		float t = lengthSqr > 0f ? Mathf.Clamp01(((aPoint.x - aFrom.x) * line.x + (aPoint.y - aFrom.y) * line.y) / lengthSqr) : 0f;
		return (aPoint - (aFrom + line * t)).magnitude;
	}
}
