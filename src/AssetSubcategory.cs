/*
 * Subcategory codes for assets, each a multiple of 0x1000. The sequence runs from 0x1000 to 0x9000
 * and resumes at 0x10000, then jumps again from 0x19000 to 0x20000, so hex values such as 0xA000
 * or 0x1A000 belong to no member.
 */
using System;

public enum AssetSubcategory
{
  Unknown = 0,
  Elongated = 0x1000,
  Round     = 0x2000,
  Bidet     = 0x3000,
  Urinal    = 0x4000,
  Toilet    = 0x5000,
  Clinic    = 0x6000,
  Kitchen   = 0x7000,
  Service   = 0x8000,
  Scullery  = 0x9000,
  Surgeon = 0x10000,
  Vessel = 0x11000,
  Pedestal = 0x12000,
  Console = 0x13000,
  Lavatory = 0x14000,
  PullDown = 0x15000,
  Bar = 0x16000,
  Utility = 0x17000,
  Bathtub = 0x18000,
  Pedal = 0x19000,
  
  Freestanding = 0x20000,
  Apron = 0x21000,
  WalkIn = 0x22000,
  DropIn = 0x23000,
  Multifunction = 0x24000,
  Closet = 0x25000,
  QuarterTurn = 0x26000,
  Rigid = 0x27000,
  RigidLavatory = 0x28000,
  RigidCloset = 0x29000,
  Offset = 0x30000,
  PTrapKit = 0x31000,
  DrainGrid = 0x32000,
  StrainerOffset = 0x33000,
  ContinuousWaste = 0x34000,
  OverheadBraced = 0x35000
}
