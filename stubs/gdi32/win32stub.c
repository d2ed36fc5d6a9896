/* Stand-in for the gdi32 and user32 functions that Pelvivel.UltraGraphics declares (placeholder). */
