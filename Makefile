export PATH := $(CURDIR)/stubs:$(PATH)
export LD_LIBRARY_PATH := $(CURDIR)/stubs

.PHONY: test run

stubs/libuser32.dll.so: stubs/user32.c
	cc -shared -fPIC -o $@ $<

test: stubs/libuser32.dll.so
	dotnet test tests

run: stubs/libuser32.dll.so
	dotnet run --project src
